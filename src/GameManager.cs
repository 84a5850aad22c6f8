/*
 * Runs one level of a ball-launching block game. Init builds balls, a 143-slot grid and pooled
 * blocks from level data; mouse release or joystick release then launches every ball through
 * CoMoveBall. Balls report landing through StopBall: the first lander fixes the new end point, and
 * when the moving count reaches zero CoStopBall settles the turn, turns pickups into balls, moves
 * blocks down and, after a delay, CheckGameState picks clear, game over or the next input. The
 * hammer, more-ball and undo actions spend coins, and undo restores the snapshot SetUndoData takes
 * just before each launch. Release must empty everything before the next Init, because Init
 * appends without clearing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Alpha.Singleton<GameManager>
{
    /// <summary>
    /// Input, the hammer and more-ball are accepted only in CAN_INPUT. UNDO makes CoStopBall skip
    /// the booster release, score reset, item-ball removal and block move.
    /// </summary>
    public enum STATE
    {
        CAN_INPUT = 0,
        MOVE_BALL,
        MOVE_BLOCK,
        GAMECLEAR,
        GAMEOVER,
        UNDO,
        HAMMER,
        REVIVAL,
    }

    #region 델리게이트 이벤트
    /// <summary>
    /// Receives the ball count to display; every shown call passes 0 as the second argument.
    /// </summary>
    public System.Action<int, int> OnUpdateBallCount = null;
    /// <summary>
    /// Invoked with true and scoreHandler.starCount on clear, and with false and 0 on game over.
    /// </summary>
    public System.Action<bool, int> OnGameResult = null;
    /// <summary>
    /// Invoked without a null check after coin spending and when the store popup closes, so a
    /// listener must be attached before those actions run.
    /// </summary>
    public System.Action OnUpdateCoin = null;
    #endregion

    /// <summary>
    /// Supplies the screen-to-world conversion, the aspect check in Init and the orthographic size
    /// passed to balls and blocks.
    /// </summary>
    [SerializeField] new Camera camera = null;
    [SerializeField] Transform ballParent = null;
    [SerializeField] Transform blockParent = null;
    [SerializeField] GuideLine guideLine = null;
    [SerializeField] Transform ballTextTrans = null;
    /// <summary>
    /// Collider that delivers OnMouseOver and OnMouseExit; JoystickDown disables it so a joystick
    /// press doesn't also reach the mouse path.
    /// </summary>
    [SerializeField] BoxCollider2D boxCollider2D = null;
    [SerializeField] GameObject warning = null;
    [SerializeField] JoystickHandler joystickHandler;
    [SerializeField] ButtonStateControler btnStopAllBallControler;
    [SerializeField] ButtonStateControler btnMoreBallControler;
    public TutorialHandler tutorialHandler;
    public BoosterHandler boosterHandler;
    public ScoreHandler scoreHandler;
    [SerializeField] GameObject gameStart = null;
    public FastForwardHandler fastForwardHandler = null;

    /// <summary>
    /// Maps each ball object to its Ball for StopBall lookups, while ballList keeps launch order;
    /// every add or removal must touch both.
    /// </summary>
    Dictionary<GameObject, Ball> balls = new Dictionary<GameObject, Ball>();
    List<Ball> ballList = new List<Ball>();
    /// <summary>
    /// Every created block in tile order, including removed ones, since RemoveBlock does not take
    /// them out; MoveBlocks skips them by IsRemove.
    /// </summary>
    List<CBlock> blocks = new List<CBlock>();
    /// <summary>
    /// 143 cells of 11 columns; tile i is stored at slot 55 + i, and IsExistUnderBlock,
    /// RemoveLowerLine and undo index into it.
    /// </summary>
    List<BlockSlot> slots = new List<BlockSlot>();
    /// <summary>
    /// Pickups collected this turn; AddBonusBall turns them into permanent balls at turn end, and
    /// undo releases them instead.
    /// </summary>
    List<BallItem> ballItems = new List<BallItem>();
    /// <summary>
    /// Blocks that must be destroyed to win; an empty list means the level is cleared. Filled by
    /// AddRemoveBlocks, shrunk by RemoveBlock.
    /// </summary>
    List<CBlock> removeBlocks = new List<CBlock>();

    private const int width = 11; //하드코딩
    /// <summary>
    /// Number of tile rows, tiles.Count / 11 with integer division.
    /// </summary>
    private int height = 0;

    /// <summary>
    /// endPoint is where balls launch from and gather; prevEndPoint is its copy taken at the last
    /// launch for undo.
    /// </summary>
    Vector3 endPoint = Vector3.zero;
    Vector3 prevEndPoint = Vector3.zero;
    
    /// <summary>
    /// False from launch until the first ball lands; StopBall uses it to decide whether a ball
    /// becomes the new end point or rolls to the existing one.
    /// </summary>
    bool hasEndPoint = false;

    /// <summary>
    /// moveballCount counts launched balls not yet back; returnedballCount counts this turn's
    /// returns and drives the displayed count and ball hiding.
    /// </summary>
    int moveballCount = 0;
    int returnedballCount = 0;
    /// <summary>
    /// baseBallCount comes from level data, bonusBallCount grows with each pickup and is permanent,
    /// and itemBallCount holds balls bought for the current turn only.
    /// </summary>
    int bonusBallCount = 0;
    int baseBallCount = 0;
    int itemBallCount = 0;

    public Dictionary<GameObject, Ball> Balls { get { return balls; } }
    public List<Ball> BallList { get { return ballList; } }
    public List<CBlock> Blocks { get { return blocks; } }
    public List<BlockSlot> Slots { get { return slots; } }
    public Transform myTransform { get; private set; }
    public int Width { get { return width; } }
    public int Height { get { return height; } }
    public bool HasEndPoint { get { return hasEndPoint; } }
    public Vector3 EndPoint { get { return endPoint; } }
    /// <summary>
    /// Highest Life among counted blocks at Height 7 or below, recomputed by SetBlockBG.
    /// </summary>
    public int blockMaxLife { get; private set; }
    public STATE State
    {
        get { return state; }
        private set
        {
            // Every assignment also enables the joystick only for CAN_INPUT, so the shown code
            // writes the state only through this setter.
            state = value;
            joystickHandler.SetJoystick(state == STATE.CAN_INPUT);
        }
    }

    STATE state = STATE.CAN_INPUT;

    /// <summary>
    /// Handle of the running launch loop; null once every ball has left. StopAllBall, Init and
    /// Release stop it.
    /// </summary>
    Coroutine moveBallCoroutine = null;

    private void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
    }

    /// <summary>
    /// Measures the angle from endPoint to the pointer with Atan2, clamps it to 5..173 degrees and
    /// returns a unit vector. Any pointer below the end point gives a negative angle, so even a
    /// point down and to the left clamps to 5 degrees, giving (0.996, 0.087, 0).
    /// </summary>
    public Vector3 GetDirection(Vector3 mousePos)
    {
        Vector3 targetDir = mousePos - endPoint; //튕겨나가는 각
        float angle = Mathf.Atan2(targetDir.y, targetDir.x) * 180f / Mathf.PI;

        if (angle < 5) angle = 5;
        if (angle > 173) angle = 173;

        return new Vector3(Mathf.Cos(angle / 180 * Mathf.PI), Mathf.Sin(angle / 180 * Mathf.PI), 0);
    }

    /// <summary>
    /// Runs each frame the pointer is over the collider: holding only redraws the guide line, and
    /// releasing launches.
    /// </summary>
    private void OnMouseOver() //모바일이면 터치가 아니라 마우스 인풋*****
    {
        //조이스틱을 사용할 경우 아래의 입력처리는 하지 않는다.
        if (joystickHandler.IsUse) return;

        if (state == STATE.CAN_INPUT)
        {
            if (Input.GetMouseButtonUp(0))
            {
                // Leaving CAN_INPUT at once blocks a second launch and turns the joystick off.
                State = STATE.MOVE_BALL;
                // Cleared so the first ball to land in StopBall sets the next end point.
                hasEndPoint = false;

                Vector3 mousePos = camera.ScreenToWorldPoint(Input.mousePosition);

                // Snapshot is taken before any ball moves, so undo restores the grid as it was
                // before this shot.
                SetUndoData();

                moveBallCoroutine = StartCoroutine(CoMoveBall(GetDirection(mousePos)));
                guideLine.Init();
            }
            else if (Input.GetMouseButton(0))
            {
                Vector3 mousePos = camera.ScreenToWorldPoint(Input.mousePosition);
                guideLine.UpdateGuideLine(endPoint, GetDirection(mousePos));
            }
        }
    }

    private void OnMouseExit()
    {
        guideLine.Init();
    }

    /// <summary>
    /// Counts the block toward clearing unless its type is one of the seven excluded ones, which
    /// then never stop a win. The Contains check lets undo re-add blocks without duplicates.
    /// </summary>
    private void AddRemoveBlocks(CBlock cBlock)
    {
        if (cBlock.TT == TileType.NONE) return;
        if (cBlock.TT == TileType.ROWHIT) return;
        if (cBlock.TT == TileType.COLUMNHIT) return;
        if (cBlock.TT == TileType.MOVEUP) return;
        if (cBlock.TT == TileType.INFINITYFIXED) return;
        if (cBlock.TT == TileType.BALLADD) return;
        if (cBlock.TT == TileType.BOOSTER) return;

        if (removeBlocks.Contains(cBlock) == false)
            removeBlocks.Add(cBlock);
    }

    /// <summary>
    /// Maps the tile type to a pool prefab and its component. CO and CC share one prefab and differ
    /// only in the 1 or 0 passed to ChangeInfoPerTurn; FCO and FCC do the same. An unmatched type
    /// leaves both the object and the tile null.
    /// </summary>
    private CBlock CreateBlock(int index, Data.TileData tileData)
    {
        GameObject gameObject = null;
        CBlock tile = null;

        switch (tileData.type)
        {
            case (int)TileType.NONE:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("EmptyBlock");
                tile = gameObject.GetComponent<EmptyBlock>();
                break;
            case (int)TileType.NORMAL: //BoxBlock
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("BoxBlock");
                tile = gameObject.GetComponent<BoxBlock>();
                break;
            case (int)TileType.LD: //LDBlock
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("LDBlock");
                tile = gameObject.GetComponent<LDBlock>();
                break;
            case (int)TileType.LU: //LUBlock
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("LUBlock");
                tile = gameObject.GetComponent<LUBlock>();
                break;
            case (int)TileType.RD: //RDBlock
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("RDBlock");
                tile = gameObject.GetComponent<RDBlock>();
                break;
            case (int)TileType.RU: //RUBlock
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("RUBlock");
                tile = gameObject.GetComponent<RUBlock>();
                break;
            case (int)TileType.ROWHIT: //RowHit
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("RowHitBlock");
                tile = gameObject.GetComponent<RowHitBlock>();
                break;
            case (int)TileType.COLUMNHIT: //ColumnHit
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("ColumnHitBlock");
                tile = gameObject.GetComponent<ColumnHitBlock>();
                break;
            case (int)TileType.MOVEUP: //MoveUp
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("MoveUpBlock");
                tile = gameObject.GetComponent<MoveUpBlock>();
                break;
            case (int)TileType.FIXED:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("FixedBlock");
                tile = gameObject.GetComponent<FixedBlock>();
                break;
            case (int)TileType.INFINITYFIXED:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("InfinityFixedBlock");
                tile = gameObject.GetComponent<InfinityFixedBlock>();
                break;
            case (int)TileType.CO:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("ChangeBlock");
                tile = gameObject.GetComponent<ChangeBlock>();
                tile.ChangeInfoPerTurn(1);
                break;
            case (int)TileType.CC:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("ChangeBlock");
                tile = gameObject.GetComponent<ChangeBlock>();
                tile.ChangeInfoPerTurn(0);
                break;
            case (int)TileType.FCO:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("FixedChangeBlock");
                tile = gameObject.GetComponent<FixedChangeBlock>();
                tile.ChangeInfoPerTurn(1);
                break;
            case (int)TileType.FCC:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("FixedChangeBlock");
                tile = gameObject.GetComponent<FixedChangeBlock>();
                tile.ChangeInfoPerTurn(0);
                break;
            case (int)TileType.BOMB:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("BombBlock");
                tile = gameObject.GetComponent<BombBlock>();
                break;
            case (int)TileType.BALLADD:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("BallAddBlock");
                tile = gameObject.GetComponent<BallAddBlock>();
                break;
            case (int)TileType.BOOSTER:
                gameObject = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("BoosterBlock");
                tile = gameObject.GetComponent<BoosterBlock>();
                break;

        }

        int x = 0, y = 0;
        if(gameObject != null)
        {
            // Grid position from the flat index, e.g. index 25 gives x 3, y 2 and local position
            // (3 * size.x - 2.5, 2 * size.y).
            x = index % width;
            y = index / width;

            gameObject.transform.parent = blockParent;
            gameObject.transform.localPosition = new Vector3(x * tile.GetSize().x - 2.5f, y * tile.GetSize().y, 0); //하드 코딩
        }

        if (tile != null)
        {
            // Init receives the grid coordinates before SetInfo applies the tile data.
            tile.Init(camera.orthographicSize, index, x, y);
            tile.SetInfo(tileData);
        }

        
        AddRemoveBlocks(tile);

        return tile;
    }


    //방향벡터에 power만큼 힘을 가한다.
    IEnumerator CoMoveBall(Vector3 direction)
    {
        warning.SetActive(false);

        if (tutorialHandler.IsTutorial) tutorialHandler.HideTutorial();

        for (int i = 0; i < ballList.Count; i++)
        {
            ballList[i].Move(direction);
            ++moveballCount;
            yield return new WaitForSeconds(0.045f);
        }

        fastForwardHandler.StartFastForword();

        boosterHandler.ReleaseBoosterBallEffect();

        moveBallCoroutine = null;

    }

    private void UpdateBallCount(int count, int bonusCount)
    {
        if (OnUpdateBallCount != null) OnUpdateBallCount(count, bonusCount);

        // Keeps the count label just above the gathering point, at z 100.
        ballTextTrans.position = new Vector3(endPoint.x, endPoint.y + 0.2f, 100);
    }

    /// <summary>
    /// Wraps the coroutine so callers can delay the check, e.g. 0.5 s after the hammer.
    /// </summary>
    void CheckGameState(float delay = 0)
    {
        StartCoroutine(CoCheckGameState(delay));
    }

    /// <summary>
    /// An empty clear list wins. Otherwise each counted block at or below GAMEOVER_HEIGHT ends the
    /// game and stops the scan, while blocks at or below WARNING_HEIGHT met before that play the
    /// warning sound and show the warning. The warning is hidden first so it only stays up while
    /// such a block exists.
    /// </summary>
    IEnumerator CoCheckGameState(float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        warning.SetActive(false);

        if (removeBlocks.Count <= 0)
        {
            State = STATE.GAMECLEAR;
            if(OnGameResult != null)            
                OnGameResult(true, scoreHandler.starCount);           
            
            yield break;
        }

        for (int i = 0; i < removeBlocks.Count; i++)
        {
            if (removeBlocks[i].Height <= CBlock.GAMEOVER_HEIGHT)
            {
                State = STATE.GAMEOVER;
                if (OnGameResult != null)
                    OnGameResult(false, 0);
                break;
            }
            else if (removeBlocks[i].Height <= CBlock.WARNING_HEIGHT)
            {
                Alpha.APSound.Play("warning", false);
                warning.SetActive(true);
            }
        }

        // Returns control to the player after a clear as well, since only GAMEOVER is excluded
        // here.
        if (State != STATE.GAMEOVER) State = STATE.CAN_INPUT;
    }

    /// <summary>
    /// Moves every live block down one row; a block reaching Height 7 enters the visible area and
    /// is shown. Sprites are then recomputed for the new heights.
    /// </summary>
    private void MoveBlocks()
    {
        for (int i = 0; i < blocks.Count; ++i)
        {
            if (!blocks[i].IsRemove)
            {
                blocks[i].MoveDown();

                if (blocks[i].Height == 7)
                {
                    blocks[i].Show();
                }
            }
        }

        SetBlockBG();
    }

    /// <summary>
    /// Each collected pickup becomes a permanent ball at the pickup's position that rolls to
    /// endPoint; the pickup goes back to the pool and bonusBallCount grows by one.
    /// </summary>
    private void AddBonusBall()
    {
        GameObject go = null;
        Ball ball = null;
        for (int i = 0; i < ballItems.Count; i++)
        {
            bonusBallCount++;
            go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Ball");
            go.transform.parent = ballParent;
            go.transform.position = ballItems[i].transform.position;
            ball = go.GetComponent<Ball>();
            ball.Init(camera.orthographicSize);
            balls.Add(go, ball);
            ballList.Add(ball);
            ball.MoveToEndPoint(endPoint);

            Alpha.Singleton<ObjectPoolManager>.Instance.Release(ballItems[i].gameObject);
        }
        ballItems.Clear();
    }

    /// <summary>
    /// Removes the last itemBallCount balls, where OnClickMoreBall appended them. With 17 balls and
    /// 7 item balls, i is 9 and j runs 16 down to 10, removing seven.
    /// </summary>
    private void RemoveUsedItemBall()
    {
        if (itemBallCount <= 0) return;

        int lastIndex = ballList.Count - 1;

        for (int i = ballList.Count - 1 - itemBallCount, j = lastIndex; i < j; --j)
        {
            Ball targetBall = ballList[j];
            balls.Remove(targetBall.gameObject);
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(targetBall.gameObject);
            ballList.RemoveAt(j);
        }

        itemBallCount = 0;
    }

    //튕겨나가는 입력
    public void MoveAsJoystick(float degree)
    {
        if (state == STATE.CAN_INPUT)
        {
            
            // aimPoint minus endPoint is the unit vector (cos, sin) for the given degree.
            Vector3 aimPoint = new Vector3(endPoint.x + Mathf.Cos(degree / 180 * Mathf.PI), endPoint.y + Mathf.Sin(degree / 180 * Mathf.PI), 0);
            Vector3 dir = aimPoint - endPoint;
            guideLine.UpdateGuideLine(endPoint, dir);
        }
    }

    //튕겨나가는 출력
    public void MoveAsJoystickUp(float degree)
    {
        if (state == STATE.CAN_INPUT)
        {
            State = STATE.MOVE_BALL;
            hasEndPoint = false;


            Vector3 aimPoint = new Vector3(endPoint.x + Mathf.Cos(degree / 180 * Mathf.PI), endPoint.y + Mathf.Sin(degree / 180 * Mathf.PI), 0);

            SetUndoData();

            Vector3 dir = aimPoint - endPoint;
            moveBallCoroutine = StartCoroutine(CoMoveBall(dir));
            guideLine.Init();
            boxCollider2D.enabled = true;
        }
    }

    //조이스틱을 누를 때 BoxCollider를 끈다.
    public void JoystickDown()
    {
        boxCollider2D.enabled = false;
    }

    //조이스틱을 누르고 나갈 때 BoxCollider를 켜고 GuideLine을 초기화 한다.
    public void JoystickExit()
    {
        guideLine.Init();
        boxCollider2D.enabled = true;
    }

    /// <summary>
    /// Resets counters, input and state, then builds balls, slots and blocks, star thresholds,
    /// tutorial, booster and the displayed count. Collections are appended to, so Release must have
    /// run after any previous level.
    /// </summary>
    public void Init(Data.LevelData levelData)
    {
        gameStart.SetActive(false);
        Alpha.APSound.Play("start");



        #region 캔버스 출력 씬 비율 고정
        //캔버스 출력 씬 비율 고정
        float targetRatio = 0.5633803f;
        float currentRatio = camera.aspect;

        // Scales the board down only on screens narrower than targetRatio; wider screens keep
        // scale 1.
        if (currentRatio < targetRatio)
        {
            myTransform.localScale = Vector3.one * (camera.aspect / targetRatio);
        }
        #endregion



        btnStopAllBallControler.SetUsable(true);
        btnMoreBallControler.SetUsable(true);

        moveballCount = 0;
        returnedballCount = 0;
        bonusBallCount = 0;

        hasEndPoint = false;
        endPoint = Vector3.zero;
        prevEndPoint = Vector3.zero;

        guideLine.Init();

        State = STATE.CAN_INPUT;

        boxCollider2D.enabled = true;
        warning.SetActive(false);

        joystickHandler.Init();

        // Stops a launch loop left over from a previous level.
        if (moveBallCoroutine != null) StopCoroutine(moveBallCoroutine);
        moveBallCoroutine = null;


        height = levelData.tiles.Count / width;
        itemBallCount = 0;

        fastForwardHandler.Init();

        blockMaxLife = 0;



        GameObject go = null;
        Ball ball = null;


        #region 볼 생성, 위치 설정
        baseBallCount = levelData.ballCount;
        for (int i = 0; i < levelData.ballCount; i++)
        {
            go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Ball");
            go.transform.parent = ballParent;
            go.transform.localPosition = Vector3.zero;
            ball = go.GetComponent<Ball>();
            ball.Init(camera.orthographicSize);
            balls.Add(go, ball);
            ballList.Add(ball);
        }

        // All balls sit at the parent's origin, so the last created ball's position becomes the
        // first end point.
        if (balls.ContainsKey(go))
            endPoint = new Vector3(balls[go].GetTransform.position.x, balls[go].GetTransform.position.y, balls[go].GetTransform.position.z);
        #endregion


        // Only the first two balls are shown, matching StopBall, which hides returning balls after
        // the second.
        if (ballList.Count > 2)
        {
            ballList[0].SetVisible(true);
            ballList[1].SetVisible(true);
        }

        for (int i = 0, j = 143; i < j; i++) //전체 Block 개수가 143개임
        {
            slots.Add(new BlockSlot());
        }


        CBlock cBlock = null;
        int boosterCount = 0;
        for (int i = 0; i < levelData.tiles.Count; i++)
        {
            cBlock = CreateBlock(i, levelData.tiles[i]);
            if (cBlock != null) {
                blocks.Add(cBlock);

                // Tiles fill slots from index 55, so tile row 0 lines up with the slot row that
                // RemoveLowerLine computes as (0 + 5) * 11.
                int slotIndex = 55 + i;
                if(slotIndex < slots.Count)  //5 * 11 = 55 layered -5 부터 6까지 총 12줄//하드코딩
                    slots[slotIndex].Block = cBlock;
            }
            // Counted from tile data, whether or not a block was created.
            if (levelData.tiles[i].type == (int)TileType.BOOSTER) boosterCount++;
        }


        for (int i = 0; i < blocks.Count; i++)
        {
            // The second SetInfo pass runs only after every block and slot exists.
            blocks[i].SetInfo();
        }


        // With no thresholds given, stars are derived from 100 points per counted block, e.g. 30
        // blocks gives a max of 3000 and thresholds 300, 1200, 2400.
        if (levelData.star1 == 0 && levelData.star2 == 0 && levelData.star3 == 0)
        {
            int max = removeBlocks.Count * 100;
            scoreHandler.Init((int)(max * 0.1f), (int)(max * 0.4f), (int)(max * 0.8f));
        }
        else 
            scoreHandler.Init(levelData.star1, levelData.star2, levelData.star3);

        tutorialHandler.CheckTutorial(levelData.index + 1);

        // The start banner is shown only when no tutorial runs.
        if (!tutorialHandler.IsTutorial) gameStart.SetActive(true);

        boosterHandler.Init(boosterCount);

        //초기 볼갯수 XXX은 XXX으로 출력
        UpdateBallCount(baseBallCount + bonusBallCount, 0);

        SetBlockBG();
    }

    //GameScene 나갈때 GameScene에서 사용하던 기물들 Release
    public void Release()
    {
        if (moveBallCoroutine != null) StopCoroutine(moveBallCoroutine);

        for (int i = 0, j = ballItems.Count; i < j; i++) // 획득 효과했던 BallItem 제거
        {
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(ballItems[i].gameObject);
        }
        for (int i = 0, j = blocks.Count; i < j; i++) //Block 제거
        {
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(blocks[i].gameObject);
        }
        for (int i = 0, j = ballList.Count; i < j; i++) //Ball 제거
        {
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(ballList[i].gameObject);
        }
        removeBlocks.Clear();
        blocks.Clear();
        balls.Clear();
        ballList.Clear();
        ballItems.Clear();
        slots.Clear();
    }

    /// <summary>
    /// A single remaining counted block always gets sprite 4. Otherwise sprites scale with Life
    /// relative to the highest visible Life, e.g. max 40 and Life 10 gives rate 0.25 and sprite 3;
    /// blocks above row 7 are left alone.
    /// </summary>
    public void SetBlockBG()
    {
        if (removeBlocks.Count <= 0) return;

        if (removeBlocks.Count == 1)
        {
            removeBlocks[0].SetSprite(4); //숫자 4로 하드코딩
            return;
        }

        // Only visible blocks (row 7 and below) set the maximum.
        blockMaxLife = 0;


        for (int i = 0; i < removeBlocks.Count; i++) //최대 Life 구하기
        {
            if (removeBlocks[i].Height > 7) continue;
            blockMaxLife = blockMaxLife < removeBlocks[i].Life ? removeBlocks[i].Life : blockMaxLife;
        }

        for (int i = 0; i < removeBlocks.Count; i++)
        {
            if (removeBlocks[i].Height > 7) continue;
            removeBlocks[i].SetSprite(GetSpriteIndex((float)removeBlocks[i].Life / blockMaxLife));
        }

    }

    /// <summary>
    /// Looks up the slot grid, where row offsets are the caller's, and returns false past the last
    /// slot.
    /// </summary>
    public bool IsExistUnderBlock(int x, int y)
    {
        int index = y * width + x;

        if (index >= slots.Count) return false;

        return slots[index].HasBlock();
    }

    /// <summary>
    /// Indexes the blocks list, which holds only created tiles, so the coordinates match the grid
    /// only when every tile produced a block.
    /// </summary>
    public CBlock GetBlock(int x, int y)
    {
        int index = y * width + x;
        if (index < 0) return null;
        if (index >= blocks.Count) return null;

        return blocks[index];
    }

    /// <summary>
    /// Maps a Life ratio to sprites 1..12 in bands of about one twelfth; a negative value or one
    /// above 1 falls through to 1. For example, 0.7 lands in the 0.6668..0.75 band and gives 9.
    /// </summary>
    public int GetSpriteIndex(float rate)
    {
        //Truncate란 소숫점 제외하고 자르는 것을 의미한다. 1234.123412341234 → 1234.1234로 변환.
        rate = (float)System.Math.Truncate(rate * 10000) / 10000;

        if (rate >= 0 && rate <= 0.0833f) return 1;
        if (rate >= 0.034f && rate <= 0.1667f) return 2;
        if (rate >= 0.1668f && rate <= 0.25f) return 3;
        if (rate >= 0.2501f && rate <= 0.3333f) return 4;
        if (rate >= 0.3334f && rate <= 0.4167f) return 5;
        if (rate >= 0.4168f && rate <= 0.5f) return 6;
        if (rate >= 0.5001f && rate <= 0.5833f) return 7;
        if (rate >= 0.5834f && rate <= 0.6667f) return 8;
        if (rate >= 0.6668f && rate <= 0.75f) return 9;
        if (rate >= 0.7501f && rate <= 0.8333f) return 10;
        if (rate >= 0.8334f && rate <= 0.9167f) return 11; //하드코딩
        if (rate >= 0.9168f && rate <= 1) return 12;
        return 1;
    }

    /// <summary>
    /// Returns the object to the pool and drops it from the clear list; it stays in blocks and
    /// slots, where IsRemove marks it as gone.
    /// </summary>
    public void RemoveBlock(CBlock cBlock)
    {
        Alpha.Singleton<ObjectPoolManager>.Instance.Release(cBlock.gameObject);

        if (removeBlocks.Contains(cBlock))
            removeBlocks.Remove(cBlock);
    }

    /// <summary>
    /// Marks the end point as known so no ball claims a new one, then cancels remaining launches.
    /// Flying balls stop in place and roll back through StopBall, while balls not launched yet
    /// simply roll to endPoint and were never counted as moving.
    /// </summary>
    public void StopAllBall()
    {
        hasEndPoint = true;
        btnStopAllBallControler.SetUsable(false);

        if (moveBallCoroutine != null)
        {
            StopCoroutine(moveBallCoroutine);
            moveBallCoroutine = null;
        }

        for (int i = 0; i < ballList.Count; i++)
        {
            if (ballList[i].IsMove)
            {
                StopBall(ballList[i].gameObject, true);
            }
            else
            {
                ballList[i].MoveToEndPoint(endPoint);
            }
        }
    }

    /// <summary>
    /// Three paths: a stop-all halts the ball in place and rolls it home; a normal stop with a
    /// known end point rolls it there; otherwise the ball becomes the end point at once. The
    /// rolling paths count the ball only when it arrives. Every path starts CoStopBall once
    /// moveballCount reaches zero; g must be a key in balls.
    /// </summary>
    public void StopBall(GameObject g, bool isAll = false)
    {
        if (isAll)
        {
            balls[g].StopInPlace();
            balls[g].MoveToEndPoint(endPoint, () =>
            {
                --moveballCount;
                ++returnedballCount;

                // From the third returning ball on, arrivals are hidden, e.g. the fourth makes the
                // count 4 and disappears.
                if (returnedballCount > 2)
                {
                    balls[g].SetVisible(false);
                }

                UpdateBallCount(returnedballCount, 0);

                if (moveballCount <= 0)
                {
                    StartCoroutine(CoStopBall());
                }
            });
        }
        else
        {
            balls[g].Stop();


            if (hasEndPoint == true)
            {
                balls[g].MoveToEndPoint(endPoint, () =>
                {
                    --moveballCount;
                    ++returnedballCount;

                    if (returnedballCount > 2)
                    {
                        balls[g].SetVisible(false);
                    }

                    UpdateBallCount(returnedballCount, 0);

                    if (moveballCount <= 0)
                    {
                        StartCoroutine(CoStopBall());
                    }
                });
            }
            else
            {
                // The first lander sets the end point; it also ends a one-ball launch.
                --moveballCount;
                ++returnedballCount;
                endPoint = new Vector3(balls[g].GetTransform.position.x, balls[g].GetTransform.position.y, balls[g].GetTransform.position.z);
                hasEndPoint = true;
                UpdateBallCount(returnedballCount, 0);

                if (moveballCount <= 0)
                {
                    StartCoroutine(CoStopBall());
                }
            }
        }
    }

    /// <summary>
    /// Spawns a pickup at pos under the manager, sends it toward endPoint and queues it for
    /// AddBonusBall at turn end.
    /// </summary>
    public void CreateBallItem(Vector3 pos)
    {
        BallItem ballItem = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject<BallItem>("BallItem");
        ballItem.Init();
        ballItem.gameObject.transform.parent = myTransform;
        ballItem.gameObject.transform.position = pos;
        if (ballItem != null)
        {
            ballItem.MoveAndChange(endPoint);
            ballItems.Add(ballItem);
        }
    }

    #region 모든 공이 도착 했을 때 호출하는 함수
    /// <summary>
    /// Resets the counters first, so late callbacks start from zero. After an undo, the booster,
    /// score, item balls and block move are skipped because the grid was already restored. After
    /// 0.5 s, CheckGameState returns the state to CAN_INPUT or ends the level, and the buttons and
    /// normal time scale come back.
    /// </summary>
    IEnumerator CoStopBall()
    {
        moveballCount = 0;
        returnedballCount = 0;

        fastForwardHandler.ReleaseFastForward();

        if (tutorialHandler.IsTutorial)
            tutorialHandler.NextTutorial();

        if (state != STATE.UNDO)
        {
            boosterHandler.ReleaseBooster();
            scoreHandler.Reset();
            RemoveUsedItemBall();
        }

        AddBonusBall();

        //갯수 갱신
        UpdateBallCount(baseBallCount + bonusBallCount + itemBallCount, 0);

        if (state != STATE.UNDO)
        {
            State = STATE.MOVE_BLOCK;
            MoveBlocks();
        }

        yield return new WaitForSeconds(0.5f);
        CheckGameState();

        joystickHandler.Reset();
        btnStopAllBallControler.SetUsable(true);
        btnMoreBallControler.SetUsable(true);

        Time.timeScale = 1;
        yield return null;
    }
    #endregion

    /// <summary>
    /// Finds the counted block with the smallest Height, clears that row's slots at (height + 5) *
    /// 11 through the next 10, and plays the FireLine effect at that block. Removed blocks and the
    /// ball-add, booster, column-hit, move-up and row-hit types are skipped.
    /// </summary>
    private void RemoveLowerLine()
    {
        if (removeBlocks.Count <= 0) return;
        Alpha.APSound.Play("itembomb");
        Vector3 pos = removeBlocks[0].transform.position;
        int height = removeBlocks[0].Height;

        for (int i = 1; i < removeBlocks.Count; i++)
        {
            if (height > removeBlocks[i].Height)
            {
                height = removeBlocks[i].Height;
                pos = removeBlocks[i].transform.position;
            }
        }

        int startIndex = (height + 5) * width; //5개 상단 Hidden 블럭 제외??
        CBlock tmpBlock = null;
        for (int i = startIndex; i < startIndex + width; i++) //하드 코딩
        {
            tmpBlock = Alpha.Singleton<GameManager>.Instance.Slots[i].Block;
            if (tmpBlock == null) continue;
            if (tmpBlock.IsRemove) continue;
            if (tmpBlock.TT == TileType.BALLADD) continue;
            if (tmpBlock.TT == TileType.BOOSTER) continue;
            if (tmpBlock.TT == TileType.COLUMNHIT) continue;
            if (tmpBlock.TT == TileType.MOVEUP) continue;
            if (tmpBlock.TT == TileType.ROWHIT) continue;
            tmpBlock.RemoveBlock();
        }

        GameObject go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("FireLine"); //프리팹 이름 출력 아님
        if (go != null)
        {
            go.transform.position = pos;
            go.transform.localEulerAngles = Vector3.zero;
        }

    }

    /// <summary>
    /// Only in CAN_INPUT outside a tutorial; under 100 coins it opens the store popup and refreshes
    /// coins when it closes. HAMMER blocks other input until the delayed check sets CAN_INPUT
    /// again.
    /// </summary>
    public void OnClickHammer()
    {
        if (tutorialHandler.IsTutorial)
        {
            return;
        }

        if (state != STATE.CAN_INPUT) return;
        if (PriveLio.Wallet.GetItemCount("coin") < 100)
        {
            Alpha.APPopupManager.Show("StorePopup", Alpha.APPageManager.CurrentPage, delegate (object p)
            {
                OnUpdateCoin();
                return;
            });
            return;
        }

        State = STATE.HAMMER;
        PriveLio.Wallet.Use("coin", 100, "hammer");
        PriveLio.Wallet.Save();
        OnUpdateCoin();

        RemoveLowerLine();
        scoreHandler.Reset();

        CheckGameState(0.5f);
    }

    /// <summary>
    /// Charges nothing; each of the three calls looks up the lowest remaining counted block again,
    /// so three successive lowest rows are cleared.
    /// </summary>
    public void Revival()
    {
        Alpha.APSound.Play("itembomb");
        State = STATE.REVIVAL;

        for (int i = 0; i < 3; i++)
            RemoveLowerLine();

        CheckGameState(0.5f);
    }

    /// <summary>
    /// True only when go belongs to a counted block whose type is neither CC nor FCC; objects not
    /// in the clear list give false.
    /// </summary>
    public bool IsBreakBlock(GameObject go)
    {
        bool check = false;
        for (int i = 0; i < removeBlocks.Count; i++)
        {
            if(removeBlocks[i].gameObject == go)
            {
                if (removeBlocks[i].TT != TileType.CC && removeBlocks[i].TT != TileType.FCC)
                {
                    check = true;
                    break;
                }
            }
        }
        return check;
    }

    /// <summary>
    /// Same guards as the hammer; the button stays disabled until CoStopBall, which limits the
    /// purchase to once per turn.
    /// </summary>
    public void OnClickMoreBall()
    {
        if (tutorialHandler.IsTutorial)
        {
            return;
        }

        if (state != STATE.CAN_INPUT) return;
        if (PriveLio.Wallet.GetItemCount("coin") < 100)
        {
            Alpha.APPopupManager.Show("StorePopup", Alpha.APPageManager.CurrentPage, delegate (object p)
            {
                OnUpdateCoin();
                return;
            });
            return;
        }

        btnMoreBallControler.SetUsable(false);

        PriveLio.Wallet.Use("coin", 100, "moreball");
        PriveLio.Wallet.Save();
        OnUpdateCoin();

        Alpha.APSound.Play(0.7f, "itemball");

        // Adds 70% of the permanent ball count, rounded down, for this turn only. Example: 10
        // balls adds 7; with a single ball it adds none but still charges the coins. Balls bought
        // before an undone turn are still held and stay counted, so the turn's end removes both.
        int addCount = (int)((baseBallCount + bonusBallCount) * 0.7f);
        itemBallCount += addCount;

        GameObject go = null;
        Ball ball = null;
        for (int i = 0; i < addCount; i++)
        {
            go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Ball");
            go.transform.parent = ballParent;
            go.transform.position = endPoint;
            ball = go.GetComponent<Ball>();
            ball.Init(camera.orthographicSize);
            balls.Add(go, ball);
            ballList.Add(ball);
            ball.MoveToEndPoint(endPoint);
        }

        // Visual effect at the gathering point; the new balls were already placed there.
        go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("BallAdder");
        go.transform.position = endPoint;

        //갯수 갱신
        UpdateBallCount(baseBallCount + bonusBallCount + itemBallCount, 0);
    }

    //되돌리기 정보 세팅
    private void SetUndoData()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].SetUndoData();
        }

        prevEndPoint = new Vector3(endPoint.x, endPoint.y, endPoint.z);

        boosterHandler.SetUndoData();
        scoreHandler.SetUndoData();
    }

    /// <summary>
    /// Works only while balls are still out; with fewer than 200 coins it returns without opening
    /// the store. The end point is restored before StopAllBall so the balls roll to the pre-shot
    /// position, and CoStopBall then sees UNDO and skips the turn's block movement.
    /// </summary>
    public void OnClickUndo()
    {
        if (tutorialHandler.IsTutorial)
        {
            return;
        }

        if (state == STATE.UNDO) return;
        if (moveballCount <= 0) return;
        if (PriveLio.Wallet.GetItemCount("coin") < 200) return;

        PriveLio.Wallet.Use("coin", 200, "undo");
        PriveLio.Wallet.Save();
        OnUpdateCoin();

        State = STATE.UNDO;
        endPoint = prevEndPoint;

        for (int i = 0; i < ballItems.Count; i++)
        {
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(ballItems[i].gameObject);
        }
        ballItems.Clear();


        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].Block == null) continue;

            // Only slots with a recorded PrevLife are restored; destroyed ones are reactivated and
            // counted toward clearing again.
            if (slots[i].PrevLife > 0 && slots[i].Block.IsRemove == true)
            {
                slots[i].Block.gameObject.SetActive(true);
                slots[i].Undo();
                AddRemoveBlocks(slots[i].Block);
            }
            else if (slots[i].PrevLife > 0)
            {
                slots[i].Undo();
            }
        }

        StopAllBall();

        boosterHandler.Undo();
        scoreHandler.Undo();
    }
}
