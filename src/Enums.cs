public class Enums
{
    /// <summary>
    /// How an attribute bonus is added: from an item or from a WuGong.
    /// </summary>
    public enum AttributeAddType
    {
        Item = 1,
        WuGong = 2
    }

    /// <summary>
    /// 属性类型
    /// </summary>
    public enum AttributeType
    {
        //1.膂力
        BiLi = 1,

        //2.身法
        ShenFa = 2,

        //3.根骨
        GenGu = 3,

        //4.悟性
        WuXing = 4,

        //5.攻击力
        GongJi = 5,

        //6.防御力
        FangYu = 6,

        //7.命中率
        MingZhongLv = 7,

        //8.躲闪率
        DuoShanLv = 8,

        //9.生命值
        ShengMing = 9,

        //10.行动值
        XingDongZhi = 10,

        //11.暴击
        BaoJi = 11,

        //12.格挡率
        GeDangLv = 12,

        //13.暴击伤害率
        CritDamageRate = 13,

        //14.伤害率
        DamageRate = 14,

        //15.战斗速度
        ActiveSpeed = 15
    }

    /// <summary>
    /// 二级界面中一级页的枚举
    /// </summary>
    public enum BigTypeInShop
    {
        /// <summary>
        /// 武功
        /// </summary>
        WuGong = 1,

        /// <summary>
        /// 物品
        /// </summary>
        Item = 100
    }

    /// <summary>
    /// Members after LuoYang count up implicitly, so Shop is 6; inserting a member shifts later
    /// values.
    /// </summary>
    public enum BotBtnType
    {
        LuoYang = 1,
        JiangHu,
        Role,
        WuGong,
        Bag,
        Shop
    }

    /// <summary>
    /// buff类型
    /// </summary>
    public enum BuffType
    {
        //1.封招
        FengZhao = 1,

        //2.忙乱
        MangLuan = 2,

        //4.中毒
        ZhongDu = 4,

        //5.疗伤
        LiaoShang = 5,

        //6.恶曲
        WuLi = 6,


        //7.中伤
        ZhongShang = 7,

        //8.断足
        DuanZu = 8,

        //9.悬命
        XuanMu = 9,

        //10.迟缓
        ChiHuan = 10,

        //11.亢奋
        KangFen = 11,

        //12.护体
        HuTi = 12,

        //13.神行
        ShenXing = 13,

        //14.移位
        YiWei = 14,

        //15.精准
        JingZhun = 15
    }

    /// <summary>
    /// 战斗结束类型
    /// </summary>
    public enum FightResultType
    {
        /// <summary>
        /// 无战斗
        /// </summary>
        Null = 0,

        /// <summary>
        /// 赢了
        /// </summary>
        Win = 1,

        /// <summary>
        /// 输了
        /// </summary>
        Lose = 2,

        /// <summary>
        /// 逃跑
        /// </summary>
        Leave = 3
    }

    /// <summary>
    /// 战斗流程
    /// </summary>
    public enum FightStep
    {
        /// <summary>
        /// First step, before FightBefore.
        /// </summary>
        FightTrigger = 0,

        /// <summary>
        /// 准备战斗之前
        /// </summary>
        FightBefore = 1,


        /// <summary>
        /// 战斗准备中
        /// </summary>
        FightPrepaing = 2,

        /// <summary>
        /// 战斗过场中
        /// </summary>
        FightDeeping = 3,

        /// <summary>
        /// 战斗中
        /// </summary>
        Fighting = 4,

        /// <summary>
        /// 战斗结束
        /// </summary>
        FightEnd = 5
    }

    /// <summary>
    /// 道具类型
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// 丹药
        /// </summary>
        DanYao = 2,

        /// <summary>
        /// 秘籍
        /// </summary>
        MiJi = 6
    }

    /// <summary>
    /// 增加或减少，主要用于显示战斗时的提示框（加生命 和 扣除生命 显示效果不同)
    /// </summary>
    public enum MinusOrPlus
    {
        /// <summary>
        /// Without explicit values Plus is 0 and Minus is 1.
        /// </summary>
        Plus,

        Minus
    }


    //装备技能选择阶段
    public enum SkillStep
    {
        Random = 0, //从装备武功中随机选择
        RealUse = 1, //真正出技能的阶段
        Release = 2 //没装满武功，释放普通攻击
    }

    public enum WuGongType
    {
        /// <summary>
        /// 套路
        /// </summary>
        TaoLu = 1,

        /// <summary>
        /// 兵器
        /// </summary>
        BingQi = 2,

        /// <summary>
        /// 内功
        /// </summary>
        NeiGong = 3,

        /// <summary>
        /// 轻功
        /// </summary>
        QingGong = 4,

        /// <summary>
        /// 招架
        /// </summary>
        ZhaoJia = 5,

        /// <summary>
        /// 秘籍
        /// </summary>
        MiJi = 6
    }
}
