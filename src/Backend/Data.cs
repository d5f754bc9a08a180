using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Newtonsoft.Json;
using Refit;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// Runs IOrbiterApi calls on the current REST client. A method's [Cache(seconds, offlineMode)]
    /// says how long its answer is reused, and whether a kept answer stands in when the call fails.
    /// Answers are kept in the local cache under the community, the member, the method and its
    /// arguments.
    /// </summary>
    public static class Data
    {
        public static Task<T> Retrieve<T>(Func<IOrbiterApi, Task<T>> call) => Run(call);

        public static Task<T> Update<T>(Func<IOrbiterApi, Task<T>> call) => Run(call);

        class Cached<T>
        {
            public DateTimeOffset Saved { get; set; }
            public T Payload { get; set; }
        }

        /// <summary>
        /// Records which method a call makes, and with which arguments, without sending it.
        /// </summary>
        public class CallRecorder : DispatchProxy
        {
            public MethodInfo Method;
            public object[] Arguments;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Method = targetMethod;
                Arguments = args;
                var resultType = targetMethod.ReturnType.GetGenericArguments().First();
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType)
                    .Invoke(null, new[] { resultType.IsValueType ? Activator.CreateInstance(resultType) : null });
            }
        }

        static async Task<T> Run<T>(Func<IOrbiterApi, Task<T>> call)
        {
            var recorder = DispatchProxy.Create<IOrbiterApi, CallRecorder>();
            await call(recorder);
            var rec = (CallRecorder)recorder;
            var cache = rec.Method.GetCustomAttribute<CacheAttribute>();

            if (cache == null)
            {
                return await Send(call);
            }

            var memberId = (Xamarin.Forms.Application.Current as App).AccountService.Current.MemberId;
            var arguments = rec.Arguments.Where(a => !(a is CancellationToken)).Select(a => JsonConvert.SerializeObject(a));
            var key = $"Data-{RestClients.CommunityName}-{memberId}-{rec.Method.Name}({string.Join(",", arguments)})";

            Cached<T> cached = null;
            try { cached = await BlobCache.LocalMachine.GetObject<Cached<T>>(key); }
            catch (Exception) { }

            if (cached != null && DateTimeOffset.Now - cached.Saved < TimeSpan.FromSeconds(cache.Seconds))
            {
                return cached.Payload;
            }

            try
            {
                var answer = await Send(call);
                await BlobCache.LocalMachine.InsertObject(key, new Cached<T> { Saved = DateTimeOffset.Now, Payload = answer });
                return answer;
            }
            catch (Exception ex) when (cached != null && cache.OfflineMode && !(ex is OperationCanceledException))
            {
                throw new CacheFallbackException(ex, cached.Payload);
            }
        }

        /// <summary>
        /// An HTTP error shows the server's text with Refit's ApiException inside; a call that
        /// reaches no server becomes an OfflineException.
        /// </summary>
        static async Task<T> Send<T>(Func<IOrbiterApi, Task<T>> call)
        {
            try
            {
                return await call(RestClients.Api);
            }
            catch (ApiException ex)
            {
                throw new Exception(string.IsNullOrWhiteSpace(ex.Content) ? ex.Message : ex.Content, ex);
            }
            catch (Exception ex) when (ex is ApiRequestException || ex is HttpRequestException)
            {
                throw new OfflineException(ex);
            }
        }
    }
}
