gIsChinese = false
