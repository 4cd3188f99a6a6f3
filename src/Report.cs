/*
 * Listens to Unity log messages and AppDomain unhandled exceptions, but acts only on Exception
 * entries. In test mode it shows them as a toast; otherwise it sends an analytics event with a
 * shortened stack trace and records a custom exception split into name and message.
 */
using UnityEngine;
using System.Collections.Generic;

public class Report : MonoBehaviour
{

    private bool _isTest;
    private Dictionary<string, string> _info = new Dictionary<string, string>();

    private void Start()
    {
        //注册错误信息
        Application.logMessageReceived += HandleLog;
        System.AppDomain.CurrentDomain.UnhandledException += HandleException;

        _isTest = PluginManager.Instance.internalSDk.isTestMode();
    }

    private void HandleException(object sender, System.UnhandledExceptionEventArgs eArgs)
    {
        System.Exception exception = (System.Exception) eArgs.ExceptionObject;
        HandleLog(exception.Message, exception.StackTrace, LogType.Exception);
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            if (_isTest)
            {
                PluginManager.Instance.internalSDk.makeToast(logString + "\n" + stackTrace);
            }
            else
            {
                _info.Clear();
                // Keeps at most the first 99 characters; a 40-character trace is sent whole.
                _info.Add("stackTrace", stackTrace.Substring(0, System.Math.Min(99, stackTrace.Length)));
                PluginManager.Instance.analyticsPlugin.SendEvent("exception", _info);

                //发送异常
                string[] parts = getMessageParts(logString);
                PluginManager.Instance.internalSDk.RecordCustomException(parts[0], parts[1], stackTrace);
            }
        }
    }

    /// <summary>
    /// Splits at the first colon and trims both parts; "NullReferenceException: Object reference"
    /// becomes the name "NullReferenceException" and the message "Object reference". Without a
    /// colon, it returns "Exception" and the whole message.
    /// </summary>
    private string[] getMessageParts(string message)
    {
        char[] delims = { ':' };
        string[] parts = message.Split(delims, 2,  System.StringSplitOptions.None);
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = parts[i].Trim();
        }

        if (parts.Length == 2)
        {
            return parts;
        }

        return new[] {"Exception", message};
    }
}
