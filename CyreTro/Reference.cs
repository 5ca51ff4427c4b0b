/*
 * Defines the wire types and the list of operations for a remote service. A client calls it with a
 * machine identifier to check registration and authorization, create payment orders, record usage,
 * read notifications, exchange feedback and report errors. Each class is a data contract, so only
 * members marked DataMember are serialized, and their property names become the element names on
 * the wire. Renaming a property therefore breaks compatibility with the other side. The enums have
 * no DataContract attribute, so the data contract serializer sends them by member name rather than
 * by number.
 */
namespace CyreTro {
    /// <summary>
    /// 授权结果
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class AuthorizationResult {
        
        /// <summary>
        /// Holds a machine identifier, the same string key that the per-machine operations of the
        /// service interface take as their first argument.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachineId {
            get;
            set;
        }
        
        /// <summary>
        /// Because enums travel by name, both sides must know every AuthorizationStatus member. A
        /// value whose name one side lacks cannot be deserialized there.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CyreTro.AuthorizationStatus Status {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PromptMessage {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UsageMessage {
            get;
            set;
        }
        
        /// <summary>
        /// TotalCount and UsageCount are independent ints. Nothing in this class keeps them in any
        /// relation, such as usage not exceeding the total.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalCount {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UsageCount {
            get;
            set;
        }
    }
    
    /// <summary>
    /// 错误日志
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ErrorLog {
        
        /// <summary>
        /// Every field is a plain string that may be null, and the class does no validation. An
        /// instance is the only argument SubmitErrorLog takes.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachineId {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OSInfo {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrorInfo {
            get;
            set;
        }
    }
    
    /// <summary>
    /// 反馈
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class Feedback {
        
        /// <summary>
        /// FeedbackTime is a non-nullable DateTime, so it is always serialized. An instance that
        /// never sets it sends DateTime.MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime FeedbackTime {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeedbackContent {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Contact {
            get;
            set;
        }
        
        /// <summary>
        /// ReplyTime is nullable, so a missing reply time can be sent as null instead of a
        /// placeholder date.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ReplyTime {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReplyContent {
            get;
            set;
        }
        
        /// <summary>
        /// Unread has three states: true, false or null. A test such as Unread == true treats null
        /// as not unread, while reading Unread.Value on null throws.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> Unread {
            get;
            set;
        }
    }
    
    /// <summary>
    /// 推送通知模型
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class PushNotify {
        
        /// <summary>
        /// Id is a string, so any notification identifier format passes through unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NotifyTitle {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NotifyText {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LinkText {
            get;
            set;
        }
        
        /// <summary>
        /// LinkUri is a string rather than a Uri, so deserialization checks no URI format and a
        /// malformed value arrives as is.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LinkUri {
            get;
            set;
        }
    }
    
    /// <summary>
    /// 预下单结果
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class PrecreateResult {
        
        /// <summary>
        /// PrecreateResult is the return type of PreCreateTrade. The class ties none of these
        /// fields to Status, so a maintainer cannot rely on any of them being set for a given
        /// status.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OutTradeNumber {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string QrCode {
            get;
            set;
        }
        
        /// <summary>
        /// This uses the PrecreateResutStatus enum exactly as declared. Its member names are the
        /// wire values, so they must match the other side letter for letter.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CyreTro.PrecreateResutStatus Status {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Msg {
            get;
            set;
        }
    }
    
    /// <summary>
    /// 交易类型
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TradeType {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Title {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get;
            set;
        }
        
        /// <summary>
        /// Amount is a decimal, so base-10 prices such as 0.1 keep their exact value instead of
        /// picking up binary floating-point rounding.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Amount {
            get;
            set;
        }
    }
    
    /// <summary>
    /// 授权状态
    /// </summary>
    public enum AuthorizationStatus {
        
        /// <summary>
        /// 未注册
        /// </summary>
        [System.ComponentModel.Description("未注册")]
        Unregistered = 0,
        
        /// <summary>
        /// 试用期
        /// </summary>
        [System.ComponentModel.Description("试用期")]
        Trial = 1,
        
        /// <summary>
        /// 试用过期
        /// </summary>
        [System.ComponentModel.Description("试用过期")]
        TrialExpired = 2,
        
        /// <summary>
        /// 授权有效
        /// </summary>
        [System.ComponentModel.Description("授权有效")]
        AuthValidation = 3,
        
        /// <summary>
        /// 授权过期
        /// </summary>
        [System.ComponentModel.Description("授权过期")]
        AuthExpired = 4,
    }
    
    /// <summary>
    /// 交易平台
    /// </summary>
    public enum PayPlatform {
        
        /// <summary>
        /// 阿里
        /// </summary>
        AliPay = 0,
        
        /// <summary>
        /// 微信
        /// </summary>
        WxPay = 1,
    }
    
    /// <summary>
    /// 预下单结果状态
    /// </summary>
    public enum PrecreateResutStatus {
        
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        
        /// <summary>
        /// 失败
        /// </summary>
        Falied = 1,
        
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 2,
    }
    
    /// <summary>
    /// TelsaDexService服务契约
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute()]
    public interface IMKCephService : System.IDisposable {

        /// <summary>
        /// The nullable bool gives three possible results, so a caller must handle null as well as
        /// true and false.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Nullable<bool> IsRegistered(string machineId);

        /// <summary>
        /// The return type is a nullable DateTime, so a caller must be ready for null as well as a
        /// date.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Nullable<System.DateTime> Register(string machineId);

        /// <summary>
        /// Login and Logout return nothing. Like every operation here, they are request-reply
        /// because none sets IsOneWay, so the caller waits for the reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void Login(string machineId, string version);

        [System.ServiceModel.OperationContractAttribute()]
        void Logout(string machineId);

        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<CyreTro.TradeType> GetAllTradeType();

        /// <summary>
        /// tradeTypeId is a plain string, the same type as the Id of the TradeType items
        /// GetAllTradeType returns. platform is sent by enum member name.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        CyreTro.PrecreateResult PreCreateTrade(string machineId, CyreTro.PayPlatform platform, string tradeTypeId);

        [System.ServiceModel.OperationContractAttribute()]
        CyreTro.AuthorizationResult QueryAuthorizationInfo(string machineId);

        /// <summary>
        /// KeepAlive is the only operation here that takes no arguments at all and returns a
        /// non-nullable DateTime.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.DateTime KeepAlive();

        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<CyreTro.PushNotify> GetNotifications();

        /// <summary>
        /// The default count of 1 is a C# optional parameter, filled in at compile time by C#
        /// callers of this interface. The value is still sent explicitly with each call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        CyreTro.AuthorizationResult AddUsageCount(string machineId, int count = 1);

        [System.ServiceModel.OperationContractAttribute()]
        string GetImportantNotify();

        [System.ServiceModel.OperationContractAttribute()]
        void Feedback(string machineId, string content, string contact);

        /// <summary>
        /// The count is a non-nullable int, while each Feedback item carries a nullable Unread
        /// flag.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        int CountOfUnreadReply(string machineId);

        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<CyreTro.Feedback> GetAllFeedback(string machineId);

        /// <summary>
        /// The operation is void but not one-way, so the caller blocks until the service replies,
        /// and faults raised while handling the log reach the caller.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void SubmitErrorLog(CyreTro.ErrorLog error);
    }
}
