/*
 * Deserialization binder that resolves every requested type against the executing assembly and
 * discards the assembly name the stream supplies. If that lookup finds nothing, it writes a trace
 * message and retries with the bare type name after one text substitution.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;

internal sealed partial class ServiceTypeBinder : SerializationBinder {
       public override Type BindToType(string assemblyName, string typeName)
       {
           Type returnType = null;
           string sharedAssemblyName = Assembly.GetExecutingAssembly().FullName;
           assemblyName = sharedAssemblyName; 
           returnType = Type.GetType(string.Format(StringTable.GetString2(1544485866), typeName, assemblyName));
           if (returnType == null)
           {
               Trace.WriteLine(StringTable.GetString2(1544485883)); 
               returnType = Type.GetType(typeName.Replace(StringTable.GetString2(1544484873), StringTable.GetString2(1544484892)));
           }
           return returnType;
       }
}
