using System;

namespace IxnoVik.App.Views
{
    /// <summary>
    /// A marker attribute with no members, so it carries no data.
    /// </summary>
    public class RequireLinkedAttribute : Attribute
    {
        public RequireLinkedAttribute()
        {
        }
    }
}
