using Data;

/// <summary>
/// Event callback with no arguments.
/// </summary>
public delegate void GlobalEventHandler();
//事件处理函数
namespace Data
{
    /// <summary>
    /// Callback for game events. The GameCmd values below are message command codes.
    /// </summary>
    public delegate void GameEventHandler(GameEventArgs args);
    //消息指令列
    public enum GameCmd
    {
        /// <summary>
        /// 0 means unknown. Real commands start at 1.
        /// </summary>
        Unkown,

        //恶魔关卡列表
        Stage_DemonList = 1,

        //公会信息
        Guild_Info = 2,
        //设置公会宣言
        Guild_SetNotice = 3,
        //设置公会头衔与权限
        Guild_SetRight = 4,
        //添加新成员      
        Guild_Add = 5,
        //公会操作记录
        Guild_Log = 6,
        //公会创建
        Guild_New = 7,
        //会员踢出公会
        Guild_Kick = 8,
        //更换会长
        Guild_MasterChange = 9,
        //离开公会
        Guild_Leave = 10,
        //设置税率
        Guild_SetTax = 11,
        //解散公会
        Guild_Remove = 12,
        //公会捐款
        Guild_Donate = 13,
        //公会列表
        Guild_List = 14,
        //公会升级
        Guild_LevelUp = 15,


        // 游戏地图获取星球信息
        Map_StarInfo = 16,
        // 获取某一星球上的城池列表
        Map_CityInfo = 17,


        // 发动战争
        War_Play = 18,
        // 战争结果
        War_Result = 19,
        // 战争获取数据
        War_Get = 20,
        // 战斗状态检查
        War_StatusCheck = 21,
        // 打关破城结果
        War_AttackDemonResult = 22,



        // 查看玩家信息
        View_RoleInfo = 23,
        // 查看英雄信息
        View_HeroInfo = 24,


        // 查看商店英雄列表
        My_HeroShopList = 25,
        // 编辑英雄队伍，对应通用编队功能
        My_HeroEditFormation = 26,
        // 攻击
        My_HeroAttack = 27,
        // 设置技能
        My_HeroSetSkill = 28,
        // 属性点
        My_HeroAddPoint = 29,
        // 英雄转职
        My_HeroTrans = 30,
        // 商店购买英雄
        My_HeroShopBuy = 31,
        // 派遣
        My_HeroSend = 32,
        // 攻击恶魔
        My_HeroAttackDemon = 33,
        // 攻击恶魔v2
        My_HeroAttackDemon2 = 34,
        // 取消防守或派遣
        My_HeroActionCancel = 35,
        // 卸除技能
        My_HeroDownSkill = 36,
        // 编队信息设置
        My_HeroFormationSet = 37,
        // 解雇英雄
        My_HeroDel = 38,
        // 增援英雄
        My_HeroHelpAgainst = 39,
        // 英雄竞技场玩家信息
        My_HeroArenaInfo = 40,
        // 英雄竞技场挑战
        My_HeroArenaChallenge = 41,
        // 英雄竞技场挑战结果
        My_HeroArenaChallengeResult = 42,




        // 装备分配
        My_EquipAssginHero = 43,
        // 装备新装备
        My_EquipNew = 44,
        // 装备卸下
        My_EquipRemove = 45,
        // 分解制造装备
        My_EquipMake = 46,
        // 收取资源
        My_CityCollectRes = 47,
        // 城池突破
        My_CityDel = 48,
        // 修补耐久
        My_CityRepairStrong = 49,
        // 士兵分配
        My_SoldierAssign = 50,
        // 士兵招募
        My_SoldierMake = 51,
        // 研究升级
        My_TechUp = 52,
        // 拆毁
        My_BuildDel = 53,
        // 建造
        My_BuildNew = 54,
        // 升级
        My_BuildUp = 55,
        // 获取任务
        My_TaskGet = 56,
        // 任务列表
        My_TaskList = 57,
        // 提交任务
        My_TaskSubmit = 58,
        // 新手任务提交
        My_NewerTaskSubmit = 59,
        // 取消派遣
        My_JobStop = 60,
        // 心跳
        My_Heart = 61,
        // 属性点
        My_AddPoint = 62,

        //社交服务器及任务配置
        My_SNSInfo = 63,



        // 删除邮件
        Mail_Delete = 64,
        // 发送邮件
        Mail_Send = 65,
        // 操作邮件 
        Mail_Opr = 66,
        // 已读邮件
        Mail_Read = 67,


        // 获取英雄排名信息
        Server_OrderHero = 68,
        // 获取角色排名信息
        Server_OrderRole = 69,
        // 竞技场排名信息
        Server_OrderArena = 70,


        // 发送聊天消息
        Chat_Send = 71,
        // 读取聊天记录
        Chat_Read = 72,

        // 调用功能
        My_FuncUse = 73,
        // 增援取消
        My_CityHelpAgainstKick = 74,
        // 增援列表
        My_CityHelpAgainstList = 75,

        /// <summary>
        /// 强制更新 (force update)
        /// </summary>
        My_FoceUpdate = 76,

        //网站活动
        My_EventList = 77,
        //分享网站活动结果
        My_EventShare = 78,
        //分享Facebook评价游戏
        My_GameComment = 79,

        /// <summary>
        /// 获取上次每日分享时间
        /// </summary>
        My_GetLastDailyShareTime = 80,
        /// <summary>
        /// 每日分享
        /// </summary>
        My_DailyShare = 81,
        /// <summary>
        /// 每日奖励
        /// </summary>
        My_DailyPrize = 82,
    }
}
