/*
 * Logs exceptions from intercepted calls. The handler first passes the call down the pipeline.
 * Only when the result carries an exception does it set the exception's Source to the type and
 * method name, attach the argument values to its Data, and log it.
 */
using Microsoft.Practices.Unity.InterceptionExtension;
using TelsaDex.AOP.Logging;
using System;

namespace TelsaDex.AOP.Interception.Logging
{
    internal class LoggingCallHandler : ICallHandler
    {
        private int order = 0;
        /// <summary>序号</summary>
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
        public IMethodReturn Invoke(IMethodInvocation input,
            GetNextHandlerDelegate getNext)
        {
            // Before invoking the method on the original target.

            IMethodReturn result = getNext()(input, getNext);

            // After invoking the method on the original target.
            if (result.Exception != null)
            {
                var logger = TelsaDexLogger.GetCurrentClassLogger();
                //这样做是为了在写日志时能准确的判断是哪个类哪个方法发生了异常，
                //此处在把更详细的异常信息放到Exception的Data属性中。
                result.Exception.Source = input.MethodBase.DeclaringType.ToString ()+ "."+input.MethodBase.Name;
                var parameterInfos = input.MethodBase.GetParameters();
                // Arguments are attached only while Data is still empty, so entries already
                // present are neither mixed with nor overwritten by these.
                if (result.Exception.Data.Count == 0)
                {
                    foreach (var item in parameterInfos)
                    {
                        try
                        {
                            // Each parameter name maps to the argument at that parameter's
                            // position. A failed Add is swallowed, so one bad entry does not stop
                            // the rest.
                            result.Exception.Data.Add(item.Name, input.Arguments[item.Position]);
                        }
                        catch (Exception)
                        {
                            //有重复的可能，区分大小写所以报错
                        }
                    }
                  
                }
                string remark = "调用函数发生异常，具体参见异常的Source和Data。";
                logger.Error(result.Exception, remark);
            }
            // The result is returned with its exception still set, so logging does not swallow it.
            return result;
        }
    }
}
