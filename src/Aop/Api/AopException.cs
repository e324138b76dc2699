#region

using System;

#endregion

namespace Aop.Api {
  ///<summary>
  /// 支付宝的异常
  ///</summary>
  public class AopException : Exception {
    /// <summary>
    /// 错误码
    /// </summary>
    private string errorCode;

    /// <summary>
    /// 错误消息
    /// </summary>
    private string errorMsg;

    /// <summary>
    /// 构造
    /// </summary>
    public AopException() {
    }

    /// <summary>
    ///     构造
    /// </summary>
    /// <param name="message">消息</param>
    public AopException(string message) : base(message) {
    }

    /// <summary>
    ///     构造
    /// </summary>
    protected AopException(System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base(info, context) {
    }

    /// <summary>
    ///     构造
    /// </summary>
    /// <param name="message">消息</param>
    public AopException(string message, Exception innerException) : base(message, innerException) {
    }

    /// <summary>
    ///     构造
    /// </summary>
    /// <param name="errorCode">错误码</param>
    /// <param name="errorMsg">错误消息</param>
    public AopException(string errorCode, string errorMsg) : base(errorCode + ":" + errorMsg) {
      this.errorCode = errorCode;
      this.errorMsg = errorMsg;
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public string ErrorCode {
      get { return errorCode; }
    }

    /// <summary>
    /// 错误消息
    /// </summary>
    public string ErrorMsg {
      get { return errorMsg; }
    }
  }
}
