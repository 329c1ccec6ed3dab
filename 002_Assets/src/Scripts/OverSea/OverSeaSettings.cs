/*
 * Shared enums for sorting card and rune lists, for bitmask filters over race or property and star
 * rank, and for guide conditions. The mask enums keep one group in bits 0 to 3 and star ranks in
 * bits 4 and up, so one int can hold both filters.
 */
using UnityEngine;

#region
public enum CardSortType
{
    OrderByGetTime,
    OrderByAttack,
    OrderByHp,
    OrderByCost,
    OrderByLevel,
    /// <summary>
    /// OrderByNothing has the same value 0 as OrderByGetTime, so a switch cannot list both as
    /// separate cases, and an unset value sorts by get time.
    /// </summary>
    OrderByNothing = OrderByGetTime,
}

public enum RuneSortType
{
    OrderByGetTime,
    OrderByLevel,
    OrderByStar,
    OrderByNothing = OrderByGetTime,
}
#endregion

#region
/// <summary>
/// There is no Flags attribute, so combinations still work with | and &amp; but print as numbers;
/// for example Race_2 | Star_3 is 0x2 | 0x40 = 0x42.
/// </summary>
public enum CardMask
{
    Race_1 = 1 << 0,
    Race_2 = 1 << 1,
    Race_3 = 1 << 2,
    Race_4 = 1 << 3,
    Race_All = 0xf,

    Star_1 = 1 << 4,
    Star_2 = 1 << 5,
    Star_3 = 1 << 6,
    Star_4 = 1 << 7,
    Star_5 = 1 << 8,
    /// <summary>
    /// Star_All is 0xff0, covering bits 4 to 11, so it includes three bits above Star_5 that no
    /// member names; FLAG_ALL and ALL_RACE both equal 0xfff.
    /// </summary>
    Star_All = 0xff0,

    None = 0,
    FLAG_ALL = Race_All | Star_All,
    ALL_RACE = Race_All | Star_All,
}

public enum RuneMask
{
    Property_1 = 1 << 0,
    Property_2 = 1 << 1,
    Property_3 = 1 << 2,
    Property_4 = 1 << 3,
    Property_All = 0xf,

    Star_1 = 1 << 4,
    Star_2 = 1 << 5,
    Star_3 = 1 << 6,
    Star_4 = 1 << 7,
    Star_5 = 1 << 8,
    Star_All = 0xff0,

    All = Property_All | Star_All,
    /// <summary>
    /// Keeps every property bit but only Star_3 to Star_5: 0xf | 0x40 | 0x80 | 0x100 = 0x1cf.
    /// </summary>
    RuneMask_BlueAndPurpleAndGolden = Property_All | Star_3 | Star_4 | Star_5,
}
#endregion
/// <summary>
/// Each member has an explicit number, with no gaps from 0 to 55, so reordering members keeps their
/// values and a new member needs the next free number.
/// </summary>
public enum GuideCondition
{
    None = 0,                               //无条件

    Tap = 1,                                //点击
    EnterMainUI = 2,                        //进入到主界面
    EnterMapUI = 3,                         //进入到战斗选择地图画面
    EnterMapUIForTicket = 4,                //进入到战斗选择地图画面,点击案件支线按钮
    EnterStageUI = 5,                       //进入到选择副本画面
    EnterBattleUI = 6,                      //进入战斗画面
    EnterExchangePieceUI = 7,               //交易所界面
    EnterCardRuneGroup = 8,                 //进入卡组面子选择页面
    EnterShop = 9,                          //进入商店页面
    EnterGesture = 10,                      //进入扫雷操作
    EnterPurchaseUI = 11,                   //进入购买界面
    EnterCardDetailUI = 12,                 //进入卡片界明细面
    FinishGesture = 13,                     //完成手势
    EnterShowRechargeUI = 14,               //开始购买水晶
    EnterBuyResultUI = 15,                  //进入购买结果界面
    EnterSetCard = 16,                      //进入编辑卡组界面
    EnterStrengthRoom = 17,                 //进入强化房间界面
    EnterStrengthCard = 18,                 //进入强化卡片界面
    EnterStrengthResult = 19,               //进入强化结果界面
    EnterSelectInterface = 20,              //选择界面
    EnterSetRune = 21,                      //卡组面子装备页面
    EnterMuse = 22,                         //进入缪斯界面
    EnterMaze = 23,
    EnterMazeEntrance = 24,                 //进入入口界面
    EnterArena = 25,                        //进入竞技场界面
    EnterRankBattleInterface = 26,          //点杀操作初次点击"开始点杀"按钮游戏开始

    BattleDialogue = 27,                    //战斗对话
    UserLevelUP = 28,                       //Master level up
    GetMuseResult = 29,                     //获取缪斯的结果
    EnergyEmpty = 30,
    AttackerCardEnterWait = 31,
    AttackerCardWaitReady = 32,
    CardManualEnterBattleArea = 33,
    AttackerCardPrepareFight = 34,
    DenfenderHPLost = 35,
    AttackerCardHPLost = 36,
    ClickRechageBtn = 37,                   //点击购买按钮
    ClickCardDetail = 38,
    MazeStageUnlock = 39,                   //    迷宫第一层解锁
    MazeStairsExplore = 40,                 //    迷宫上下楼梯
    LackOfCost = 41,
    ClickWaitingCard = 42,
    ClickButtonManualBattle = 43,
    ClickButtonAutoBattle = 44,
    ClickButtonTradePiece = 45,
    ClickButtonBack = 46,
    ClickRune = 47,
    ClickMuseHandle = 48,                       //弹出增幅对话框
    ClickButtonMuseHandle = 49,                 //点击"코어 추가" 按钮进入后
    ClickMuseHandleResult = 50,
    ClickCard = 51,
    GetPiece = 52,
    FlyCard001Finish = 53,
    FlyCard002Finish = 54,
    FlyCard003Finish = 55,
}
