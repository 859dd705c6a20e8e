using System;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// A named value handed to a page when NavigationService loads or resumes it.
    /// </summary>
    public class NavigationParam
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public NavigationParam(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public NavigationParam(Type type, object value) : this(type.Name, value)
        {
        }
    }
}
