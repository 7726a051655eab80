using System;
using System.Collections.Generic;
using System.Linq;
namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Class for holding references to some objects and updating them at requests.
    /// </summary>
    public class ApplicationUpdater : IUpdater
    {
        private List<IUpdatable> _updatetables;

        #region Constructor
        public ApplicationUpdater()
        {
            _updatetables = new List<IUpdatable>();
        }
        #endregion

        #region Management
        /// <summary>
        /// Adding a new object to the IUpdatable list
        /// </summary>
        public void AddUpdatable(IUpdatable updatable)
        {
            _updatetables.Add(updatable);
        }

        /// <summary>
        /// Remove a IUpdatable object from the list
        /// </summary>
        public void RemoveUpdatable(IUpdatable updatable)
        {
            if (_updatetables.Contains(updatable))
                _updatetables.Remove(updatable);
        }
        #endregion

        #region Update
        /// <summary>
        /// Update all objects if they have return true. Remove other object from the list.
        /// </summary>
        public void Update(float dtime)
        {
            int i = 0;
            while (i < _updatetables.Count)
            {
                bool hasUpdated = _updatetables[i].TimedUpdate(dtime);
                if (hasUpdated == false)//if the object return false remove the object from the list
                {
                    _updatetables.RemoveAt(i);
                    i--;
                }
                i++;
            }
        }
        #endregion
    }
}
