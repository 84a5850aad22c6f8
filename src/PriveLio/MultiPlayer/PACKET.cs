namespace PriveLio.MultiPlayer
{
    /// <summary>
    /// Values are explicit and none is 0, so default(PACKET) matches no packet.
    /// </summary>
    public enum PACKET
    {
        READY       = 1,     // 게임 시작 준비작업
        PLAY        = 2,     // 게임 플레이
        FIN         = 3,     // 게임 종료
        REQFIN      = 4,     // 게임 강제 종료 요청
        REMATCH     = 5,      // 재대결
    }
}
