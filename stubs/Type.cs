// Stand-in, for Mono only, for System.Type's COM activation by ProgID, which Mono does not support.
// Declared in the global namespace, it is the Type that src/programa.cs sees: GetTypeFromProgID
// returns the class of this program marked with that [ProgId], and the rest goes to System.Type.
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

internal sealed class Type
{
    readonly System.Type tipo;

    Type(System.Type tipo)
    {
        this.tipo = tipo;
    }

    public static Type GetTypeFromProgID(string progId)
    {
        return Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(t =>
            t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
    }

    public object InvokeMember(string nombre, BindingFlags flags, Binder binder, object objetivo, object[] args)
    {
        return tipo.InvokeMember(nombre, flags, binder, objetivo, args);
    }

    public static implicit operator System.Type(Type t)
    {
        return t == null ? null : t.tipo;
    }

    public static implicit operator Type(System.Type t)
    {
        return t == null ? null : new Type(t);
    }
}
