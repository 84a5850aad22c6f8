using System;

namespace Data
{
/// <summary>
/// 데이터 세트마다 하나 있는 플레이어 진행 정보. record.currentLevelIndex는 열린 레벨 중 가장 높은
/// 인덱스(0부터)이다.
/// </summary>
[Serializable]
public class GameData : ContextHolder<GameData.Record>
{
    /// <summary>
    /// 고유키
    /// </summary>
    public string key;

    public class Record
    {
        public int currentLevelIndex;
    }
}
}
