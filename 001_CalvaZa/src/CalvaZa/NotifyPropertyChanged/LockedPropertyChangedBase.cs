/*
 * Defers property-change notifications while an object is locked, and lets several objects share
 * one lock by joining a numbered group. SetLockID records group membership in two static
 * dictionaries. SetLock and ResetLock then raise or lower the lock count of every member of that
 * group. While an instance's count is above zero, its notifications are queued and replayed when
 * the count returns to zero.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalvaZa.NotifyPropertyChanged
{
    public class LockedPropertyChangedBase : PropertyChangedBase
    {
        public int GetLockID()
        {
            return _lockID;
        }
        public int SetLockID(int lockID)
        {
            // An instance belongs to at most one group, so its old membership is dropped before
            // the new ID is registered.
            if (_lockID > 0) _lockRefDictionary.Remove(this);
            // -1 asks for a fresh group; GetFreeLockID already registers the new ID, so the
            // following ContainsKey check finds it.
            if (lockID == -1)
            {
                lockID = GetFreeLockID();
                _lockID = lockID;
                if (!_lockDictionary.ContainsKey(_lockID)) _lockDictionary.Add(_lockID, false);
                _lockRefDictionary.Add(this, _lockID);
                return _lockID;
            }
            else
            {
                _lockID = lockID;
                if (!_lockDictionary.ContainsKey(lockID)) _lockDictionary.Add(_lockID, false);
                _lockRefDictionary.Add(this, _lockID);
                return lockID;
            }
        }



        /// <summary>
        /// Names queued while locked, kept in arrival order; a name raised twice is replayed twice.
        /// </summary>
        private readonly List<string> _lockPropertyChangedList = new List<string>();

        [NoMagic]
        public bool IsLocked
        {
            get
            {
                lock (_lock)
                {
                    return _numLocked > 0;
                }
            }
        }

        private int _numLocked = 0;

        [NoMagic]
        private int NumLocked
        {
            get { return _numLocked; }
            set
            {
                _numLocked = value;
                // Reaching zero flushes the queue: two changes made between SetLock and the
                // matching ResetLock are raised together afterwards.
                if (_numLocked == 0)
                {
                    lock (_lock)
                    {
                        foreach (var x in _lockPropertyChangedList)
                            RaisePropertyChanged(x);
                        _lockPropertyChangedList.Clear();
                    }
                }
            }
        }


        private readonly object _lock = new object();
        private int _lockID = -1;
        private static readonly Dictionary<int, bool> _lockDictionary = new Dictionary<int, bool>();
        private static readonly Dictionary<LockedPropertyChangedBase, int> _lockRefDictionary = new Dictionary<LockedPropertyChangedBase, int>();
        public bool SetLock()
        {
            // IDs below 1 mean no group (the default is -1), so only this instance's own count
            // changes and false is returned.
            if (_lockID < 1 || !_lockDictionary.ContainsKey(_lockID))
            {
                NumLocked++;
                return false;
            }
            _lockDictionary[_lockID] = true;
            // Every instance with the same ID, this one included, is counted up; two instances
            // sharing ID 3 both become locked.
            foreach (var p in _lockRefDictionary.Where(p => p.Value == _lockID))
            {
                p.Key.NumLocked++;
            }

            return true;
        }
        public bool ResetLock()
        {
            if (_lockID < 1 || !_lockDictionary.ContainsKey(_lockID))
            {
                NumLocked--;
                return false;
            }
            _lockDictionary[_lockID] = false;
            // Group members whose count is already zero are not lowered further.
            foreach (var p in _lockRefDictionary.Where(p => p.Value == _lockID))
                if (p.Key.NumLocked > 0)
                    p.Key.NumLocked--;

            return true;

        }

        public override void RaisePropertyChanged(string propertyName = "")
        {
            if (IsLocked)
            {
                _lockPropertyChangedList.Add(propertyName);
            }
            else base.RaisePropertyChanged(propertyName);
        }

        public static int GetFreeLockID()
        {
            // Scans upward from 1 and reserves the first unused ID, so with 1 and 2 taken it
            // returns 3.
            int id = 1;
            while (_lockDictionary.ContainsKey(id)) id++;
            _lockDictionary.Add(id, false);
            return id;
        }

    }
}
