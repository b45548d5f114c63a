// Stand-in for Wintellect Power Threading (not served by a registry): the AsyncEnumerator that
// drives an iterator. Each `yield return n` suspends the iterator until n operations begun with
// End() as their callback have completed; DequeueAsyncResult hands their results back in order.
// The iterator is resumed on the SynchronizationContext current when the enumerator was created.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Wintellect.Threading.AsyncProgModel
{
    public class AsyncEnumerator
    {
        private readonly object _lock = new object();
        private readonly Queue<IAsyncResult> _inbox = new Queue<IAsyncResult>();
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        private IEnumerator<int> _enumerator;
        private ExecuteResult _result;
        private int _waitCount;
        private bool _waiting;
        private bool _canceled;

        public IAsyncResult BeginExecute(IEnumerator<int> enumerator, AsyncCallback callback, object state)
        {
            _enumerator = enumerator;
            _result = new ExecuteResult(callback, state);
            Resume();
            return _result;
        }

        public void EndExecute(IAsyncResult result)
        {
            var executeResult = (ExecuteResult) result;
            executeResult.AsyncWaitHandle.WaitOne();
            if (executeResult.Error != null)
                throw executeResult.Error;
        }

        /// <summary>The callback to hand to an asynchronous operation: its result is queued and the iterator resumes when enough have arrived.</summary>
        public AsyncCallback End()
        {
            return asyncResult =>
            {
                lock (_lock)
                {
                    _inbox.Enqueue(asyncResult);
                    if (!_waiting || _inbox.Count < _waitCount)
                        return;
                    _waiting = false;
                }

                Post();
            };
        }

        public IAsyncResult DequeueAsyncResult()
        {
            lock (_lock)
                return _inbox.Count > 0 ? _inbox.Dequeue() : null;
        }

        /// <summary>True once Cancel was called.</summary>
        public bool IsCanceled()
        {
            lock (_lock)
                return _canceled;
        }

        /// <summary>Resumes a waiting iterator at once; results that have not arrived stay missing.</summary>
        public bool Cancel(object cancelValue)
        {
            lock (_lock)
            {
                if (_canceled)
                    return false;
                _canceled = true;
                if (!_waiting)
                    return true;
                _waiting = false;
            }

            Post();
            return true;
        }

        private void Post()
        {
            if (_syncContext != null)
                _syncContext.Post(_ => Resume(), null);
            else
                ThreadPool.QueueUserWorkItem(_ => Resume());
        }

        private void Resume()
        {
            while (true)
            {
                bool more;
                try
                {
                    more = _enumerator.MoveNext();
                }
                catch (Exception e)
                {
                    Complete(e);
                    return;
                }

                if (!more)
                {
                    Complete(null);
                    return;
                }

                lock (_lock)
                {
                    _waitCount = _enumerator.Current;
                    if (_inbox.Count < _waitCount && !_canceled)
                    {
                        _waiting = true;
                        return;
                    }
                }
            }
        }

        private void Complete(Exception error)
        {
            _enumerator.Dispose();
            _result.Complete(error);
        }

        private sealed class ExecuteResult : IAsyncResult
        {
            private readonly AsyncCallback _callback;
            private readonly ManualResetEvent _done = new ManualResetEvent(false);

            public ExecuteResult(AsyncCallback callback, object state)
            {
                _callback = callback;
                AsyncState = state;
            }

            public Exception Error { get; private set; }

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle => _done;

            public bool CompletedSynchronously => false;

            public bool IsCompleted { get; private set; }

            public void Complete(Exception error)
            {
                Error = error;
                IsCompleted = true;
                _done.Set();
                _callback?.Invoke(this);
            }
        }
    }

    /// <summary>An AsyncEnumerator whose iterator sets a Result that EndExecute returns.</summary>
    public class AsyncEnumerator<TResult> : AsyncEnumerator
    {
        public TResult Result { get; set; }

        public new TResult EndExecute(IAsyncResult result)
        {
            base.EndExecute(result);
            return Result;
        }
    }
}
