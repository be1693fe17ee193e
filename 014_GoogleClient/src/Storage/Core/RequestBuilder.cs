// The request builder and its executor (missing from the first commit): one HTTP request of the XML API, described
// by delegates, after WindowsAzure.Storage's RESTCommand/Executor; the surviving files set it under three naming
// schemes, which all point here now.
namespace JalvaDor.Google.Client.Storage
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using JalvaDor.Google.Client.Storage.Data;
    using JalvaDor.Google.Client.Storage.RetryPolicies;

    /// <summary>Signs a request (the HMAC "GOOG1" authenticator).</summary>
    public interface IAuthenticationHandler
    {
        void SignRequest(HttpWebRequest request, OperationContext context);
    }

    /// <summary>Authorizes a request with an OAuth 2.0 bearer token.</summary>
    public sealed class RequestAuthorizer
    {
        readonly Func<string> accessTokenProvider;

        public RequestAuthorizer(Func<string> accessTokenProvider)
        {
            this.accessTokenProvider = accessTokenProvider;
        }

        public void Authorize(HttpWebRequest request)
        {
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + this.accessTokenProvider();
        }
    }

    /// <summary>One request of the XML API: how it is built, signed, sent and its response read.</summary>
    public sealed class RequestBuilder<T>
    {
        public RequestBuilder(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }

        public ObjectRequestOptions RequestOptions { get; private set; }

        public void SetRequestOptions(ObjectRequestOptions options)
        {
            this.RequestOptions = options;
        }

        /// <summary>Whether the response body is read into <see cref="ResponseStream"/> before <see cref="PostProcessResponse"/>.</summary>
        public bool RetrieveResponseStream { get; set; }

        public Func<Uri, RequestContext, int?, OperationContext, HttpWebRequest> BuildRequest { get; set; }

        public Action<HttpWebRequest, OperationContext> SetHeaders { get; set; }

        public Action<HttpWebRequest, OperationContext> SignRequest { get; set; }

        public RequestAuthorizer Authorizer { get; set; }

        /// <summary>The body sent with the request, from its current position.</summary>
        public Stream SourceStream { get; set; }

        /// <summary>Called before a retry (to rewind what the failed try consumed).</summary>
        public Action<RequestBuilder<T>, Exception, OperationContext> RecoveryAction { get; set; }

        public Func<RequestBuilder<T>, HttpWebResponse, Exception, OperationContext, T> ParseResponse { get; set; }

        public Func<RequestBuilder<T>, HttpWebResponse, Exception, OperationContext, T> PostProcessResponse { get; set; }

        /// <summary>The response body, when <see cref="RetrieveResponseStream"/> is set.</summary>
        public Stream ResponseStream { get; set; }

        /// <summary>Where the response body is copied as it arrives (downloads).</summary>
        public Stream DestinationStream { get; set; }

        /// <summary>The outcome of the last try.</summary>
        public RequestResult Result { get; private set; }

        internal T Execute(IRetryPolicy policy, OperationContext context, CancellationToken cancellationToken)
        {
            context = context ?? new OperationContext();
            policy = policy == null ? new NoRetry() : policy.CreateInstance();
            int retryCount = 0;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                this.Result = new RequestResult();
                context.RequestResults.Add(this.Result);
                try
                {
                    return this.ExecuteOnce(context, cancellationToken);
                }
                catch (Exception exception) when (!(exception is OperationCanceledException))
                {
                    var storageException = exception as StorageException ??
                        new StorageException(this.Result, exception.Message, exception);
                    TimeSpan pause;
                    if (exception is Shared.NoRetryException || !policy.ShouldRetry(retryCount++, this.Result.HttpStatusCode, storageException, out pause, context))
                    {
                        throw storageException;
                    }
                    if (this.RecoveryAction != null)
                    {
                        this.RecoveryAction(this, exception, context);
                    }
                    if (pause > TimeSpan.Zero)
                    {
                        cancellationToken.WaitHandle.WaitOne(pause);
                    }
                }
            }
        }

        T ExecuteOnce(OperationContext context, CancellationToken cancellationToken)
        {
            int? timeout = this.RequestOptions != null && this.RequestOptions.ServerTimeout.HasValue
                ? (int?)this.RequestOptions.ServerTimeout.Value.TotalSeconds
                : null;
            HttpWebRequest request = this.BuildRequest(this.Uri, new RequestContext(), timeout, context);
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value * 1000;
            }
            this.SetHeaders?.Invoke(request, context);
            if (this.SourceStream != null)
            {
                request.ContentLength = this.SourceStream.Length - this.SourceStream.Position;
            }
            else if (request.Method == "PUT" || request.Method == "POST")
            {
                request.ContentLength = 0;
            }
            this.Authorizer?.Authorize(request);
            this.SignRequest?.Invoke(request, context);

            using (cancellationToken.Register(request.Abort))
            {
                if (this.SourceStream != null)
                {
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        this.SourceStream.CopyTo(requestStream);
                    }
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException exception) when (exception.Response is HttpWebResponse)
                {
                    response = (HttpWebResponse)exception.Response;
                }
                using (response)
                {
                    int status = (int)response.StatusCode;
                    this.Result.HttpStatusCode = status;
                    // 308 answers a resumable upload's status query; an existence check reads its 404 itself.
                    bool success = (status >= 200 && status < 300) || status == 308 ||
                        (status == (int)HttpStatusCode.NotFound && typeof(T) == typeof(bool));
                    if (!success)
                    {
                        using (Stream errorStream = response.GetResponseStream())
                        {
                            this.Result.ExtendedErrorInformation = StorageExtendedErrorInformation.ReadFromStream(errorStream);
                        }
                        string message = this.Result.ExtendedErrorInformation != null && this.Result.ExtendedErrorInformation.ErrorMessage != null
                            ? this.Result.ExtendedErrorInformation.ErrorMessage
                            : response.StatusDescription;
                        throw new StorageException(this.Result, message, null);
                    }
                    T result = this.ParseResponse != null ? this.ParseResponse(this, response, null, context) : default(T);
                    if (this.DestinationStream != null)
                    {
                        using (Stream body = response.GetResponseStream())
                        {
                            body.CopyTo(this.DestinationStream);
                        }
                    }
                    else if (this.RetrieveResponseStream)
                    {
                        var buffer = new MemoryStream();
                        using (Stream body = response.GetResponseStream())
                        {
                            body.CopyTo(buffer);
                        }
                        buffer.Position = 0;
                        this.ResponseStream = buffer;
                    }
                    if (this.PostProcessResponse != null)
                    {
                        result = this.PostProcessResponse(this, response, null, context);
                    }
                    return result;
                }
            }
        }
    }

    /// <summary>An asynchronous operation that can be cancelled.</summary>
    public interface ICancellableAsyncResult : IAsyncResult
    {
        void Cancel();
    }

    sealed class ExecutionResult<T> : ICancellableAsyncResult
    {
        readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public ExecutionResult(Func<CancellationToken, T> operation, AsyncCallback callback, object state)
        {
            this.AsyncState = state;
            this.Task = System.Threading.Tasks.Task.Run(() => operation(this.cancellation.Token));
            if (callback != null)
            {
                this.Task.ContinueWith(t => callback(this), TaskScheduler.Default);
            }
        }

        public Task<T> Task { get; private set; }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return ((IAsyncResult)this.Task).AsyncWaitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return this.Task.IsCompleted; }
        }

        public void Cancel()
        {
            this.cancellation.Cancel();
        }
    }

    /// <summary>Runs a <see cref="RequestBuilder{T}"/> with its retry policy (the executor).</summary>
    public static class AsyncResultFactory
    {
        public static ICancellableAsyncResult BeginExecuteAsync<T>(RequestBuilder<T> cmd, IRetryPolicy policy, OperationContext operationContext, AsyncCallback callback, object state)
        {
            return new ExecutionResult<T>(token => cmd.Execute(policy, operationContext, token), callback, state);
        }

        public static T EndExecuteAsync<T>(IAsyncResult result)
        {
            return ((ExecutionResult<T>)result).Task.GetAwaiter().GetResult();
        }

        public static T ExecuteSync<T>(RequestBuilder<T> cmd, IRetryPolicy policy, OperationContext operationContext)
        {
            return cmd.Execute(policy, operationContext, CancellationToken.None);
        }
    }

    /// <summary>Begin/End pairs as tasks that a <see cref="CancellationToken"/> cancels.</summary>
    public static class AsyncTaskAdapters
    {
        static Task<TResult> Run<TResult>(Func<AsyncCallback, ICancellableAsyncResult> begin, Func<IAsyncResult, TResult> end, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<TResult>();
            ICancellableAsyncResult started = begin(asyncResult =>
            {
                try
                {
                    completion.TrySetResult(end(asyncResult));
                }
                catch (OperationCanceledException)
                {
                    completion.TrySetCanceled();
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            });
            if (cancellationToken.CanBeCanceled)
            {
                CancellationTokenRegistration registration = cancellationToken.Register(started.Cancel);
                completion.Task.ContinueWith(t => registration.Dispose(), TaskScheduler.Default);
            }
            return completion.Task;
        }

        static Func<IAsyncResult, EmptyResult> Void(Action<IAsyncResult> end)
        {
            return asyncResult =>
            {
                end(asyncResult);
                return null;
            };
        }

        public static Task FromAsyncCancellable<T1, T2, T3>(Func<T1, T2, T3, AsyncCallback, object, ICancellableAsyncResult> begin, Action<IAsyncResult> end, T1 a1, T2 a2, T3 a3, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, a3, callback, null), Void(end), cancellationToken);
        }

        public static Task FromAsyncCancellable<T1, T2, T3, T4>(Func<T1, T2, T3, T4, AsyncCallback, object, ICancellableAsyncResult> begin, Action<IAsyncResult> end, T1 a1, T2 a2, T3 a3, T4 a4, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, a3, a4, callback, null), Void(end), cancellationToken);
        }

        public static Task FromAsyncCancellable<T1, T2, T3, T4, T5>(Func<T1, T2, T3, T4, T5, AsyncCallback, object, ICancellableAsyncResult> begin, Action<IAsyncResult> end, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, a3, a4, a5, callback, null), Void(end), cancellationToken);
        }

        public static Task FromAsyncCancellable<T1, T2, T3, T4, T5, T6>(Func<T1, T2, T3, T4, T5, T6, AsyncCallback, object, ICancellableAsyncResult> begin, Action<IAsyncResult> end, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, a3, a4, a5, a6, callback, null), Void(end), cancellationToken);
        }

        public static Task<TResult> FromAsyncCancellable<T1, T2, TResult>(Func<T1, T2, AsyncCallback, object, ICancellableAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 a1, T2 a2, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, callback, null), end, cancellationToken);
        }

        public static Task<TResult> FromAsyncCancellable<T1, T2, T3, TResult>(Func<T1, T2, T3, AsyncCallback, object, ICancellableAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 a1, T2 a2, T3 a3, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, a3, callback, null), end, cancellationToken);
        }

        public static Task<TResult> FromAsyncCancellable<T1, T2, T3, T4, T5, T6, T7, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, AsyncCallback, object, ICancellableAsyncResult> begin, Func<IAsyncResult, TResult> end, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, CancellationToken cancellationToken)
        {
            return Run(callback => begin(a1, a2, a3, a4, a5, a6, a7, callback, null), end, cancellationToken);
        }
    }
}
