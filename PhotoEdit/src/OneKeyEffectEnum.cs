using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 一键特效的类型枚举
    /// </summary>
    public enum OneKeyEffectEnum
    {
        /// <summary>
        /// The order of values is part of the contract; effect lookups may use the numeric value.
        /// </summary>
        LUCKY, //吉祥如意       
        SKINWHITE,//肤若凝脂
        DREAM,//幻彩乾坤    
        STUDIO,//海角林间  
        LOMO,//时空穿梭   
        REVERSAL,//光影逆转  
        RESTOREOLD,//浮 光掠影
        BLACKANDWHITE,//黑白素描
        SKETCH,//彩色素描
        OLDPHOTO//旧照还原
    }
}
