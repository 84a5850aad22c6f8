namespace PriveLio
{
    public enum ItemType
    {
        Cash2Item = 0,      // 알 재화로 구매
        Action2Item = 1,    // 하트 재화로 구매
    }

    /// <summary>
    /// Implicit values give Cash = 0 and Action = 1, the same numbers ItemType uses.
    /// </summary>
    public enum PriceType
    {
        Cash,               // 알
        Action,             // 일반 재화
    }
}
