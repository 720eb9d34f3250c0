/*
 * Lets dynamic code read and write members under any name, backed by a name-to-value dictionary
 * that subclasses can reach.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace OpenApi
{
    public class LYDynamicObject : DynamicObject
    {
        protected Dictionary<string, object> _Dictionary = new Dictionary<string, object>();

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // A name that was never set returns false, so the runtime binder raises its member
            // error.
            return _Dictionary.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            _Dictionary[binder.Name] = value;
            return true;
        }
    }
}
