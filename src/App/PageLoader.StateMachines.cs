/*
 * Reports a failure in two steps. It first records an analytics event with the current session id
 * and Failure.Message, then awaits Client.ShowMessage with a message text built from resource
 * strings. The text includes the HTTP status code when Failure carries one. Builder's task
 * completes once the message call returns, and faults if building or awaiting the message throws.
 */
namespace App
{
    internal static partial class PageLoader
    {
        private partial struct EmptyAsyncStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                // Passes the boxed copy of this struct to Builder so that later continuations
                // resume that copy.
                Builder.SetStateMachine(stateMachine);
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct ErrorReportStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            /// <summary>
            /// A value of zero means MoveNext is resuming after the ShowMessage await. Any other
            /// value runs the body from the start.
            /// </summary>
            public int State;

            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

            public System.Exception Failure;

            public IPageLoader Client;

            /// <summary>
            /// Holds the pending ShowMessage awaiter across a suspension. It is cleared again on
            /// resume.
            /// </summary>
            private System.Runtime.CompilerServices.TaskAwaiter<string> awaiter;

            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int currentState = State;
                
                try
                {
                    string url;
                    System.Collections.Generic.Dictionary<string, string> properties;
                    System.Runtime.CompilerServices.TaskAwaiter<string> pendingAwaiter;
                    if (currentState != 0)
                    {
                        // The empty catch means a failure while tracking, including a null Failure
                        // or session, never stops the message from being shown.
                        try
                        {
                            properties = new System.Collections.Generic.Dictionary<string, string>();
                            properties.Add(StringResources.ReadString(272), PageLoader.CurrentSession.Id.ToString());
                            properties.Add(StringResources.ReadString(6770), Failure.Message);
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(StringResources.ReadString(11857), properties);
                        }
                        catch
                        {
                        }
                        url = StringResources.ReadString(11876);
                        // The status code is appended only when Failure is an HttpRequestException;
                        // other exceptions are reported without it.
                        if (Failure is System.Net.Http.HttpRequestException requestFailure)
                        {
                            url += string.Format(StringResources.ReadString(12016), (int)requestFailure.StatusCode);
                        }
                        pendingAwaiter = Client.ShowMessage(StringResources.ReadString(12051), url, StringResources.ReadString(4329), "", "").GetAwaiter();
                        // If ShowMessage is still running, the state and awaiter are stored and a
                        // continuation is registered. MoveNext then returns and is called again on
                        // completion.
                        if (!pendingAwaiter.IsCompleted)
                        {
                            currentState = State = EmbeddedData.ReadInt32(5476);
                            awaiter = pendingAwaiter;
                            Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter<string>, PageLoader.ErrorReportStateMachine>(ref pendingAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        // The field is reset after being copied out, so the finished awaiter is
                        // not kept alive by the state machine.
                        pendingAwaiter = awaiter;
                        awaiter = default;
                        currentState = State = EmbeddedData.ReadInt32(5480);
                    }
                    // Rethrows any exception from ShowMessage. The returned string is discarded.
                    pendingAwaiter.GetResult();
                }
                catch (System.Exception exception)
                {
                    // Exceptions fault the task through Builder instead of escaping MoveNext.
                    State = EmbeddedData.ReadInt32(5484);
                    Builder.SetException(exception);
                    return;
                }

                State = EmbeddedData.ReadInt32(5488);
                // Reached on both paths: when ShowMessage finished synchronously and when it
                // finished after resuming.
                Builder.SetResult();
            }

            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
