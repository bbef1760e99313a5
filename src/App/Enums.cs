namespace App
{
    public enum PageMode
    {
        Menu, MenuTop, MenuMiddle, MenuBottom, Image, Solver, Content, Result, Hint, Main, Keypad, Rules, Letters, Board
    }

    /// <summary>
    /// Compared by number. EmbeddedData offset 4736 holds 4, the position of InvalidDeviceCode, so
    /// inserting or reordering members changes which error EnterDeviceCode singles out.
    /// </summary>
    internal enum ErrorCode
    {
        Unknown,
        InvalidRequest,
        RecordNotFound,
        PaymentCanceled,
        InvalidDeviceCode,
        ItemLocked,
        NotEnoughCredits,
        PurchaseRefused,
        UnknownProduct,
        UnknownItem,
        InvalidName,
        NameTaken,
        SessionExpired,
        ServerBusy,
        ServerError,
        Maintenance,
        VersionTooOld,
        AccountLocked,
        PurchaseClaimed,
        InvalidToken,
        MessageRejected,
        LimitReached
    }
}
