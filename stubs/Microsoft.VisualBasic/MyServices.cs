// Stand-in for the parts of the Visual Basic runtime that the My_Project files name:
// the attributes, the My.Application, My.Computer and My.User base classes (constructible,
// nothing more is called) and the per-thread ContextValue.
using System;
using System.Threading;

namespace Microsoft.VisualBasic
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class HideModuleNameAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MyGroupCollectionAttribute : Attribute
    {
        public MyGroupCollectionAttribute(string typeToCollect, string createInstanceMethodName, string disposeInstanceMethodName, string defaultInstanceAlias)
        {
            MyGroupName = typeToCollect;
            CreateMethod = createInstanceMethodName;
            DisposeMethod = disposeInstanceMethodName;
            DefaultInstanceAlias = defaultInstanceAlias;
        }

        public string MyGroupName { get; private set; }
        public string CreateMethod { get; private set; }
        public string DisposeMethod { get; private set; }
        public string DefaultInstanceAlias { get; private set; }
    }
}

namespace Microsoft.VisualBasic.ApplicationServices
{
    public class ApplicationBase
    {
    }

    public class User
    {
    }
}

namespace Microsoft.VisualBasic.Devices
{
    public class Computer
    {
    }
}

namespace Microsoft.VisualBasic.MyServices.Internal
{
    public class ContextValue<T>
    {
        private readonly ThreadLocal<T> value = new ThreadLocal<T>();

        public T Value
        {
            get { return value.Value; }
            set { this.value.Value = value; }
        }
    }
}
