using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Data
{
/// <summary>
/// Proto field numbers are the wire identity, so they must not be renumbered or reused. key and
/// index use 100 and 99.
/// </summary>
[Serializable]
[ProtoContract]
public class LevelData : ContextHolder<LevelData.Record>
{
    /// <summary>
    /// 고유키
    /// </summary>
    [ProtoMember(100)]
    public string key;

    /// <summary>
    /// 인덱스(1부터시작)
    /// </summary>
    [ProtoMember(99)]
    public int index;

    /// <summary>
    /// 타일데이터
    /// </summary>
    [ProtoMember(1)]
    public List<TileData> tiles;

    /// <summary>
    /// 몇블럭 까지 떨어지면 실패
    /// </summary>
    [ProtoMember(2)]
    public int height;

    /// <summary>
    /// 클리어 장수
    /// </summary>
    [ProtoMember(3)]
    public int reward;

    /// <summary>
    /// 총 공 갯수.
    /// </summary>
    [ProtoMember(4)]
    public int ballCount;

    /// <summary>
    /// 별 기준
    /// </summary>
    [ProtoMember(5)]
    public int star1;
    /// <summary>
    /// Second and third star thresholds, following star1.
    /// </summary>
    [ProtoMember(6)]
    public int star2;
    [ProtoMember(7)]
    public int star3;

    /// <summary>
    /// Per-player progress. It has no Proto attributes.
    /// </summary>
    public class Record
    {
        public bool isClear;
        public bool isClearAnimation;
        public int starCount;
    }

    public LevelData()
    {
        // tiles stays null, so callers must assign it before use.
        tiles = null;
        height = 0;
        reward = 0;
        ballCount = 0;
    }


}
}
