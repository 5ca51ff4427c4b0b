/*
 * Shared enums; several carry Description attributes with display text.
 */
namespace TelsaDex.Model
{
    public enum Sex
    {
        [System.ComponentModel.Description("男")]
        Male,

        [System.ComponentModel.Description("女")]
        Female
    }

    public enum TelphoneType
    {
        [System.ComponentModel.Description("本人")]
        Self,

        [System.ComponentModel.Description("父亲")]
        Father,

        [System.ComponentModel.Description("母亲")]
        Mother
    }


    public enum DentitionStage
    {
        [System.ComponentModel.Description("乳牙")]
        Primary,

        [System.ComponentModel.Description("恒牙")]
        Permanent
    }

    public enum ProjectType
    {
        New,
        Open
    }

    /// <summary>
    /// Less is 0, so default(ResultRange) is Less, which is why CephResultItem initialises to
    /// Normal explicitly.
    /// </summary>
    public enum ResultRange
    {
        Less,
        Normal,
        More
    }

    public enum CephArithmetic
    {
        /// <summary>
        /// Noting is 0, so an Operation left unset equals Noting.
        /// </summary>
        Noting,

        Angle,

        Distance
    }

    /// <summary>
    /// Trial expiry and authorisation expiry each have a variant for when a project is still open.
    /// </summary>
    public enum AppState
    {
        // 正常
        Normal,

        // 试用期已过,但存在以前创建的项目
        TrialExpired,

        // 试用期已过,但存在以前创建的项目,并且有正在操作的项目
        TrialExpiredButProjectOperating,

        // 授权已过期
        AuthExpired,

        // 授权已过期,但有未关闭项目
        AuthExpiredButProjectOperating
    }
}
