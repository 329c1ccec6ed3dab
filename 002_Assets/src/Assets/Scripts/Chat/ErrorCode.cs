// Codes of the chat server: the login answer (as Common.ChatLoginCode) and the return code (as Common.ChatErrorType).
public enum ErrorCode
{
    Sucess = 1,

    OldDelete = 1,
    NoLogin = 2,
    NoLive = 3,
}
