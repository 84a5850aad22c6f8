/// <summary>
/// Board tile kinds; NONE is -1, so NORMAL is 0 and the later members count up from it.
/// </summary>
public enum TileType
{
    NONE = -1,
    NORMAL,
    LD,
    LU,
    RD,
    RU,
    ROWHIT,
    COLUMNHIT,
    MOVEUP,
    FIXED,
    INFINITYFIXED,
    CO,
    CC,
    FCO,
    FCC,
    BOMB,
    BALLADD,
    BOOSTER,
    WALL_LIFE,
    SPRING,
    MEETING,
    CHANGED,
    ONEWAY,
    BAN,
}
