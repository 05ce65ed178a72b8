/*
 * A singleton holding a dictionary from Type to string, for looking up names of types.
 */
using System;
using System.Collections.Generic;

namespace calrivio
{
	public class TypeHelper : Singleton<TypeHelper>
	{
        Dictionary<Type, string> type2Name = new Dictionary<Type, string>();

        public string GetTypeName(Type type)
        {
            return null;
        }

    }
}
