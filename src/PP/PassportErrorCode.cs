namespace PP
{
    /// <summary>
    /// Return codes of the passport service; each name ends with its code, which the replies carry
    /// as "returnCode".
    /// </summary>
    public enum PassportErrorCode
    {
        CurrentlyInReview_60020 = 60020,
        InvalidCharacter_60021 = 60021,
        PasswordTooShort_60037 = 60037,
        PasswordFormatError_60038 = 60038,
        WrongPassword_60133 = 60133,
        UserNameAlreadyExist_90102 = 90102,
        InvalidUUID_90202 = 90202,
        SettingsErrorWrongUUID_90203 = 90203,
        InvalidCaptcha_90231 = 90231,
        PlatformErrorAccount_90401 = 90401,
        AccountLocked_90404 = 90404,
        NotAllowRegister_90406 = 90406,
        TokenExpiredChangePassword_94019 = 94019,
        USER_NAME_IS_EXISTS_OR_UUID_IS_USED_98001 = 98001,
    }
}
