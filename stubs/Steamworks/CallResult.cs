// Stand-in for the Steamworks platform service's call results: a CallResult bound to a call handle gets that
// call's result from SteamAPI.RunCallbacks.
namespace Steamworks
{
    public abstract class CallResult
    {
        internal SteamAPICall_t Handle;
        internal abstract void Deliver(object result);
    }

    public sealed class CallResult<T> : CallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate func;

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T> { func = func };

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
                this.func = func;
            Handle = hAPICall;
            if (!SteamAPI.waiting.Contains(this))
                SteamAPI.waiting.Add(this);
        }

        internal override void Deliver(object result) => func?.Invoke((T)result, false);
    }
}
