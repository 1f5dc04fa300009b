using System.Collections;

namespace CielaSpike
{
    /// <summary>
    /// Runs a routine inside the engine's coroutine loop. The routine starts on a worker thread; after it
    /// yields Ninja.JumpToUnity its next parts run on the main thread's frames, and after Ninja.JumpBack on a
    /// worker again. A worker part started in one frame is waited for at the next frame's step.
    /// </summary>
    public class Task : IEnumerator
    {
        private readonly IEnumerator _routine;
        private System.Threading.Thread _worker;
        private System.Exception _error;
        private bool _onWorker = true;
        private bool _done;
        private object _current;

        public Task(IEnumerator routine)
        {
            _routine = routine;
        }

        public object Current
        {
            get { return _current; }
        }

        public bool MoveNext()
        {
            if (_worker != null)
            {
                _worker.Join();
                _worker = null;
                if (_error != null)
                {
                    throw _error;
                }
            }
            while (!_done)
            {
                if (_onWorker)
                {
                    _worker = new System.Threading.Thread(RunOnWorker);
                    _worker.Start();
                    _current = null;
                    return true;
                }
                if (!_routine.MoveNext())
                {
                    _done = true;
                    break;
                }
                _current = _routine.Current;
                if (_current == Ninja.JumpBack)
                {
                    _onWorker = true;
                }
                else if (_current != Ninja.JumpToUnity)
                {
                    return true;
                }
            }
            return false;
        }

        private void RunOnWorker()
        {
            try
            {
                while (_routine.MoveNext())
                {
                    if (_routine.Current == Ninja.JumpToUnity)
                    {
                        _onWorker = false;
                        return;
                    }
                }
            }
            catch (System.Exception e)
            {
                _error = e;
            }
            _done = true;
        }

        public void Reset()
        {
            throw new System.NotSupportedException();
        }
    }
}
