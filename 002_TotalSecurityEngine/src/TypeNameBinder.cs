/*
 * Resolves serialized type names during deserialization and ignores the assembly name recorded in
 * the stream.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

internal sealed class TypeNameBinder : SerializationBinder
{
  public override Type BindToType(string assemblyName, string typeName)
  {
    string fullName = Assembly.GetExecutingAssembly().FullName;
    Type type1 = Type.GetType(string.Format("{0}, {1}", typeName, fullName));
    if (!(type1 == null))
      return type1;
    // The fallback replaces MalwareCrusher with mcr and resolves the name without an assembly, so
    // the result is null when neither form is found.
    type1 = Type.GetType(typeName.Replace("MalwareCrusher", "mcr"));
    return type1;
  }
}
