/*
 * Runs an action up to retryCount times, sleeping retryIntervalMs on the calling thread before
 * each attempt after the first. Only exceptions whose exact type is listed in exceptionTypes are
 * retried, and their messages are collected. Once every attempt has failed, a new Exception
 * carrying those messages is thrown. The Action overload wraps the action in a Func that returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Jalrivia.Shared.Utilities
{
    /// <summary>
    /// 指定した例外は指定した回数再実行してくれるユーティリティクラス。
    /// </summary>
    public static class Retry
    {
        /// <summary>
        /// retryCountで指定した回数リトライします。
        /// </summary>
        /// <param name="action">動作</param>
        /// <param name="exceptionTypes">リトライする例外のリスト</param>
        /// <param name="retryIntervalMs">リトライ間のインターバル（ミリ秒）</param>
        /// <param name="retryCount">リトライ回数</param>
        public static void Do(Action action, List<Type> exceptionTypes, int retryIntervalMs = 100, int retryCount = 3)
        {
            // The wrapper's null return is discarded, so both overloads share the same retry loop.
            Do<object>(() =>
            {
                action();
                return null;
            }, exceptionTypes, retryIntervalMs, retryCount);
        }

        /// <summary>
        /// retryCountで指定した回数リトライします。指定した処理が返却値を持っている場合はこちらを使用。
        /// </summary>
        /// <typeparam name="T">Functionの返却値</typeparam>
        /// <param name="action">動作</param>
        /// <param name="exceptionTypes">リトライする例外のリスト</param>
        /// <param name="retryIntervalMs">リトライ間のインターバル（ミリ秒）</param>
        /// <param name="retryCount">リトライ回数</param>
        /// <returns>第一引数Arg1で指定したFunctionの返却値</returns>
        public static T Do<T>(Func<T> action, List<Type> exceptionTypes, int retryIntervalMs = 100, int retryCount = 3)
        {
            var exceptions = new StringBuilder();

            // retryCount is the total number of attempts. The default 3 means one try plus two
            // retries with 100 ms sleeps; zero or less never runs the action and throws with an
            // empty message.
            for (int retry = 0; retry < retryCount; retry++)
            {
                try
                {
                    if (retry > 0)
                    {
                        Thread.Sleep(retryIntervalMs);
                    }

                    return action();
                }
                catch (Exception ex)
                {
                    // A null list makes every exception rethrow on the first failure.
                    if (exceptionTypes != null)
                    {
                        // Contains compares exact types, so a subclass of a listed exception is
                        // rethrown, not retried.
                        if (exceptionTypes.Contains(ex.GetType()))
                        {
                            exceptions.AppendLine(ex.Message);
                        }
                        else
                        {
                            // A bare throw keeps the original exception and its stack trace.
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Reached only after every attempt failed with a listed type; the message holds one
            // line per attempt.
            throw new Exception(exceptions.ToString());
        }
    }
}
