// 결제 플랫폼 플러그: InAppController가 부른다
public interface IPlug
{
    /// <summary>
    /// Returns false when the store cannot take requests. InAppController then sends none.
    /// </summary>
    bool Init();
    void ReqBuyItem(string productID);
    void ReqRestoreTransactions();
}

// 결제 스토어
public enum APP_STORE
{
    Apple,
}
