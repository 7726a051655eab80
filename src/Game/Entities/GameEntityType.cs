/*
 * Each instance records its TypeString in one static dictionary shared by all subclasses when it
 * is constructed, so a name can be created only once and can later be turned back into its
 * instance with an explicit cast. Equality and hashing go by TypeString, and the implicit
 * conversion to string returns it.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    public class GameEntityType
    {
        private static Dictionary<string, GameEntityType> _types = new Dictionary<string, GameEntityType>();

        public string TypeString
        {
            get;
            private set;
        }

        protected GameEntityType(string type)
        {
            TypeString = type;
            if (_types.ContainsKey(type))
                throw new InvalidOperationException("GameEntityType " + type + " already exists!");
            _types.Add(type, this);
        }

        public override string ToString()
        {
            return TypeString;
        }

        public override bool Equals(object obj)
        {
            if (obj is GameEntityType)
            {
                var other = (GameEntityType) obj;
                if (other.TypeString != null && other.TypeString.Equals(TypeString))
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return TypeString.GetHashCode();
        }

        public static explicit operator GameEntityType(string s)
        {
            // Casting a name that no constructed instance has registered throws
            // InvalidCastException instead of returning null.
            if (!_types.ContainsKey(s))
                throw new InvalidCastException("Cannot cast " + s + " to GameEntityType!");
            return _types[s];
        }

        public static implicit operator string(GameEntityType g)
        {
            return g.TypeString;
        }
    }
}
