// Stand-in for the dispatcher members of WPF's WindowsBase that Mono's WindowsBase lacks, for test
// runs under Mono only (the projects build against the real WPF): Dispatcher.Invoke(Action) and
// Dispatcher.Invoke<TResult>(Func<TResult>), which the configurer (013) and its plug-ins call to
// run a change on the UI thread. A test run has no UI thread and no message loop, so the added
// members run the call on the caller's thread and hand back its result. This program copies Mono's
// WindowsBase with those two members added; the tests load the copy from their own folder.
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace WindowsBasePatch
{
    internal static class Patch
    {
        private static void Main(string[] args)
        {
            var module = ModuleDefinition.ReadModule(args[0]);
            var dispatcher = module.GetType("System.Windows.Threading.Dispatcher");
            var action = module.ImportReference(typeof(Action));
            if (!dispatcher.Methods.Any(m => m.Name == "Invoke" && m.Parameters.Count == 1 && m.Parameters[0].ParameterType.FullName == action.FullName))
            {
                var invoke = new MethodDefinition("Invoke", MethodAttributes.Public | MethodAttributes.HideBySig, module.TypeSystem.Void);
                invoke.Parameters.Add(new ParameterDefinition("callback", ParameterAttributes.None, action));
                var il = invoke.Body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Callvirt, module.ImportReference(typeof(Action).GetMethod("Invoke")));
                il.Emit(OpCodes.Ret);
                dispatcher.Methods.Add(invoke);

                var invokeFunc = new MethodDefinition("Invoke", MethodAttributes.Public | MethodAttributes.HideBySig, module.TypeSystem.Void);
                var result = new GenericParameter("TResult", invokeFunc);
                invokeFunc.GenericParameters.Add(result);
                invokeFunc.ReturnType = result;
                var funcOpen = module.ImportReference(typeof(Func<>));
                if (funcOpen.GenericParameters.Count == 0)
                    funcOpen.GenericParameters.Add(new GenericParameter("TResult", funcOpen));
                var func = new GenericInstanceType(funcOpen);
                func.GenericArguments.Add(result);
                invokeFunc.Parameters.Add(new ParameterDefinition("callback", ParameterAttributes.None, func));
                // Func<TResult>.Invoke returns the type's own parameter (!0), closed over TResult.
                var funcInvoke = new MethodReference("Invoke", funcOpen.GenericParameters[0], func) {HasThis = true};
                il = invokeFunc.Body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Callvirt, funcInvoke);
                il.Emit(OpCodes.Ret);
                dispatcher.Methods.Add(invokeFunc);
            }
            module.Write(args[1]);
        }
    }
}
