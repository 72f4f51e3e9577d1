// patch-xamlcompiler.cs IN.exe OUT.exe - rewrites a copy of the WinUI XamlCompiler.exe (net472) around six
// Mono gaps that no native shim can cover (in Mono's managed class library and its JIT):
//  1. MetadataDispenser.GetDispenserShim calls RuntimeEnvironment.GetRuntimeInterfaceAsObject (Mono: throws
//     NotSupportedException) -> `new CorMetaDataDispenserExClass()`, which Mono turns into ole32!CoCreateInstance.
//  2. Marshal.GetUniqueObjectForIUnknown (Mono: throws) -> Marshal.GetObjectForIUnknown.
//  3. The reader's COM interfaces (IMetadataImport, ...) carry [Guid]+[InterfaceType] but not [ComImport];
//     Mono only casts COM objects to ComImport interfaces -> set the import flag.
//  4. Mono's CustomAttributeData.AttributeType reads a private field instead of the virtual Constructor, so
//     it throws on the reader's subclass -> callers use `.Constructor.DeclaringType`.
//  5. Mono 6.8's JIT aborts (intrinsics.c assertion `mini_type_is_reference (fsig->params [0])`) when it
//     compiles Thread.VolatileRead(ref object) (System.Xaml's NullableReference<T>.IsSetVolatile) ->
//     Interlocked.CompareExchange(ref object, null, null), an equivalent fenced read.
//  6. Type's == and != : on .NET Framework an FCall (RuntimeTypeHandle.TypeEQ) that, when neither side is a
//     RuntimeType, falls back to left.Equals((object)right); on Mono plain ReferenceEquals. The compiler's
//     metadata-only reflection (Lmr) has several objects for one type and relies on their Equals overrides
//     (TypeProxy.Equals compares its resolved type): e.g. ProxyGenericType.GetGenericTypeDefinition() of a
//     Nullable<double> property gives a MetadataOnlySignatureTypeReference, DirectUISystem.Nullable is the
//     MetadataOnlyTypeDef it resolves to, so DirectUIXamlType.LookupIsNullableGeneric never matched: no type
//     converter for Nullable<T> ("WMC0055: Cannot assign text value '1' into property 'From' of type
//     'Nullable'", also IsChecked="True") -> calls of Type.op_Equality/op_Inequality go to two static
//     methods added to the module that do what the FCall does.
// Plus one bug of the exe itself (microsoft-ui-xaml#11157, not Mono-specific): its ErrorMessages resource still
// has its old name, so every message from it (x:Bind errors, ...) becomes "WMC9999: Could not find any resources".
// Build: mcs -r:Mono.Cecil.dll patch-xamlcompiler.cs   (Mono.Cecil 0.10+, e.g. Mono's GAC copy)
using System;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;

static class PatchXamlCompiler {
    static int Main(string[] args) {
        var module = ModuleDefinition.ReadModule(args[0]);
        var types = module.GetTypes().ToList();

        var dispenser = types.Single(t => t.FullName == "System.Reflection.Adds.MetadataDispenser");
        var shim = dispenser.Methods.Single(m => m.Name == "GetDispenserShim");
        var coclass = dispenser.NestedTypes.Single(t => t.Name == "CorMetaDataDispenserExClass");
        var dispenserItf = dispenser.NestedTypes.Single(t => t.Name == "IMetaDataDispenserEx");
        shim.Body.Instructions.Clear();
        var il = shim.Body.GetILProcessor();
        il.Emit(OpCodes.Newobj, coclass.Methods.Single(m => m.IsConstructor && !m.IsStatic));
        il.Emit(OpCodes.Castclass, dispenserItf);
        il.Emit(OpCodes.Ret);

        var getObjectForIUnknown = module.ImportReference(typeof(System.Runtime.InteropServices.Marshal).GetMethod("GetObjectForIUnknown"));
        var getConstructor = module.ImportReference(typeof(CustomAttributeData).GetProperty("Constructor").GetGetMethod());
        var getDeclaringType = module.ImportReference(typeof(MemberInfo).GetProperty("DeclaringType").GetGetMethod());
        var compareExchange = module.ImportReference(typeof(System.Threading.Interlocked).GetMethod("CompareExchange",
            new[] { typeof(object).MakeByRefType(), typeof(object), typeof(object) }));
        var typeEquality = AddTypeEqualityOperators(module, out var typeInequality);
        int unique = 0, attributeType = 0, imports = 0, volatileRead = 0, typeOps = 0;
        foreach (var method in types.SelectMany(t => t.Methods).Where(m => m.HasBody)) {
            var code = method.Body.Instructions;
            for (int i = 0; i < code.Count; i++) {
                var callee = code[i].Operand as MethodReference;
                if (callee == null) continue;
                if ((callee.Name == "op_Equality" || callee.Name == "op_Inequality") && code[i].OpCode == OpCodes.Call
                    && callee.DeclaringType.FullName == "System.Type" && callee.DeclaringType.Scope.Name == "mscorlib") {
                    code[i].Operand = callee.Name == "op_Equality" ? typeEquality : typeInequality; typeOps++;
                } else if (callee.Name == "VolatileRead" && callee.DeclaringType.FullName == "System.Threading.Thread"
                    && callee.Parameters[0].ParameterType.FullName == "System.Object&") {
                    code[i].OpCode = OpCodes.Ldnull; code[i].Operand = null; // in place: branch targets stay valid
                    method.Body.GetILProcessor().InsertAfter(code[i], Instruction.Create(OpCodes.Call, compareExchange));
                    method.Body.GetILProcessor().InsertAfter(code[i], Instruction.Create(OpCodes.Ldnull));
                    volatileRead++;
                } else if (callee.Name == "GetUniqueObjectForIUnknown" && callee.DeclaringType.Name == "Marshal") {
                    code[i].Operand = getObjectForIUnknown; unique++;
                } else if (callee.Name == "get_AttributeType" && callee.DeclaringType.Name == "CustomAttributeData") {
                    code[i].OpCode = OpCodes.Callvirt; code[i].Operand = getConstructor;
                    method.Body.GetILProcessor().InsertAfter(code[i], Instruction.Create(OpCodes.Callvirt, getDeclaringType));
                    attributeType++;
                }
            }
        }
        foreach (var t in types.Where(t => t.IsInterface && !t.IsImport
                 && t.CustomAttributes.Any(a => a.AttributeType.FullName == "System.Runtime.InteropServices.GuidAttribute")
                 && t.CustomAttributes.Any(a => a.AttributeType.FullName == "System.Runtime.InteropServices.InterfaceTypeAttribute"))) {
            t.IsImport = true; imports++;
        }
        const string errorMessages = "Microsoft.UI.Xaml.Markup.Compiler.ErrorMessages.resources";
        var oldErrorMessages = module.Resources.FirstOrDefault(r => r.Name == "Microsoft.Windows.UI.Xaml.Build.Tasks.ErrorMessages.resources");
        bool renamed = oldErrorMessages != null && !module.Resources.Any(r => r.Name == errorMessages);
        if (renamed) oldErrorMessages.Name = errorMessages;
        module.Write(args[1]);
        Console.Error.WriteLine("patch-xamlcompiler: GetDispenserShim, GetUniqueObjectForIUnknown x{0}, AttributeType x{1}, " +
                                "ComImport x{2}, VolatileRead x{3}, Type ==/!= x{4}, ErrorMessages resource renamed: {5}",
                                unique, attributeType, imports, volatileRead, typeOps, renamed);
        return imports > 0 && typeOps > 0 ? 0 : 1;
    }

    // static class XamlShimTypeOperators { static bool Equality(Type l, Type r); static bool Inequality(Type l, Type r) }
    // Equality: ReferenceEquals(l, r) || (l != null && r != null && neither is a RuntimeType && l.Equals((object)r))
    static MethodDefinition AddTypeEqualityOperators(ModuleDefinition module, out MethodDefinition inequality) {
        var typeType = module.ImportReference(typeof(Type));
        var boolType = module.TypeSystem.Boolean;
        var holder = new TypeDefinition("", "XamlShimTypeOperators", Mono.Cecil.TypeAttributes.NotPublic | Mono.Cecil.TypeAttributes.Abstract
            | Mono.Cecil.TypeAttributes.Sealed | Mono.Cecil.TypeAttributes.BeforeFieldInit, module.TypeSystem.Object);
        module.Types.Add(holder);
        Func<string, MethodDefinition> define = name => {
            var m = new MethodDefinition(name, Mono.Cecil.MethodAttributes.Assembly | Mono.Cecil.MethodAttributes.Static
                | Mono.Cecil.MethodAttributes.HideBySig, boolType);
            m.Parameters.Add(new ParameterDefinition("left", Mono.Cecil.ParameterAttributes.None, typeType));
            m.Parameters.Add(new ParameterDefinition("right", Mono.Cecil.ParameterAttributes.None, typeType));
            holder.Methods.Add(m);
            return m;
        };
        var equality = define("Equality");
        var getType = module.ImportReference(typeof(object).GetMethod("GetType"));
        var getTypeFromHandle = module.ImportReference(typeof(Type).GetMethod("GetTypeFromHandle"));
        var equals = module.ImportReference(typeof(object).GetMethod("Equals", new[] { typeof(object) }));
        var il = equality.Body.GetILProcessor();
        var notSame = Instruction.Create(OpCodes.Ldarg_0);
        var no = Instruction.Create(OpCodes.Ldc_I4_0);
        il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Bne_Un, notSame);
        il.Emit(OpCodes.Ldc_I4_1); il.Emit(OpCodes.Ret);
        il.Append(notSame); il.Emit(OpCodes.Brfalse, no);
        il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Brfalse, no);
        foreach (var arg in new[] { OpCodes.Ldarg_0, OpCodes.Ldarg_1 }) { // arg.GetType() == typeof(RuntimeType) -> false
            il.Emit(arg); il.Emit(OpCodes.Call, getType);
            il.Emit(OpCodes.Ldtoken, typeType); il.Emit(OpCodes.Call, getTypeFromHandle); il.Emit(OpCodes.Call, getType);
            il.Emit(OpCodes.Beq, no);
        }
        il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Callvirt, equals); il.Emit(OpCodes.Ret);
        il.Append(no); il.Emit(OpCodes.Ret);

        inequality = define("Inequality");
        il = inequality.Body.GetILProcessor();
        il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Call, equality);
        il.Emit(OpCodes.Ldc_I4_0); il.Emit(OpCodes.Ceq); il.Emit(OpCodes.Ret);
        return equality;
    }
}
