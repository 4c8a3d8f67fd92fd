/*
 * Builds, at run time, a class named Xout with a chosen number of string properties named
 * StaticIndex0, StaticIndex1 and so on. It then fills them with values from
 * FormattingHelper.GetXoutFormattedValue. The constructor sets up an in-memory dynamic assembly
 * and type builder. CreateProperities defines the properties, creates the type and makes its
 * single instance; AssignValues then sets the properties by name through reflection. Calls must
 * come in that order, and CreateProperities can run only once per formatter, since fields cannot
 * be added after the type is created.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using MELRILIX.Print.Common;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Print.Printing.Classes {

    
    /// <summary>
    /// Xout working class
    /// </summary>
    public class XoutFormatter
    {
        /// <summary>
        /// Builder state is used only until CreateProperities turns it into __type and __instance.
        /// </summary>
        private TypeBuilder __typeBuilder;
        private AssemblyBuilder __assemblyBuilder;
        private AssemblyName __assemblyName;
        private Type __type;
        private object __instance;

        /// <summary>
        /// Return the dynamic created Xout object
        /// </summary>
        public object FormattedValues
        {
            // Null until CreateProperities has run.
            get
            { 
                return this.__instance;
            }
        }
        public XoutFormatter()
        {
            AppDomain myDomain = Thread.GetDomain();
            __assemblyName = new AssemblyName();
            __assemblyName.Name = "XoutAssembly";
            // Run access keeps the assembly in memory only; each formatter defines its own
            // assembly.
            __assemblyBuilder = myDomain.DefineDynamicAssembly(__assemblyName, AssemblyBuilderAccess.Run);
            ModuleBuilder myModuleBuilder = __assemblyBuilder.DefineDynamicModule(__assemblyName.Name);
            __typeBuilder = myModuleBuilder.DefineType("Xout", TypeAttributes.Public);

        }

        /// <summary>
        /// Creates the properities.
        /// </summary>
        /// <param name="ProperitiesCount">The properities count.</param>
        public void CreateProperities(int ProperitiesCount)
        {
            
            for (int n = 0; n < ProperitiesCount; n++)
            {
                // Names are numbered from 0, matching the array positions AssignValues uses.
                String props = "StaticIndex" + n.ToString();
                FieldBuilder fbNumber = __typeBuilder.DefineField(props, typeof(string), FieldAttributes.Private);
                PropertyBuilder pbNumber = __typeBuilder.DefineProperty(props, System.Reflection.PropertyAttributes.HasDefault,
                typeof(string), null);
                MethodAttributes getSetAttr = MethodAttributes.Public | MethodAttributes.SpecialName |
                MethodAttributes.HideBySig;

                // Getter body: load this, read the backing field, return it.
                MethodBuilder mbNumberGetAccessor = __typeBuilder.DefineMethod(props,
                getSetAttr,
                typeof(string),
                Type.EmptyTypes);

                ILGenerator numberGetIL = mbNumberGetAccessor.GetILGenerator();

                numberGetIL.Emit(OpCodes.Ldarg_0);

                numberGetIL.Emit(OpCodes.Ldfld, fbNumber);

                numberGetIL.Emit(OpCodes.Ret);

                // Setter body: load this and the new value, then store the value in the backing
                // field.
                MethodBuilder mbNumberSetAccessor = __typeBuilder.DefineMethod(props,
                getSetAttr,
                null,
                new Type[] { typeof(String) });

                ILGenerator numberSetIL = mbNumberSetAccessor.GetILGenerator();

                numberSetIL.Emit(OpCodes.Ldarg_0);

                numberSetIL.Emit(OpCodes.Ldarg_1);

                numberSetIL.Emit(OpCodes.Stfld, fbNumber);

                numberSetIL.Emit(OpCodes.Ret);

                pbNumber.SetGetMethod(mbNumberGetAccessor);
                pbNumber.SetSetMethod(mbNumberSetAccessor);
                           

            }
            // Creating the type freezes it, so all properties must be defined in this one call.
            // For example, a count of 3 yields StaticIndex0 to StaticIndex2 on one fresh instance.
            __type =  __typeBuilder.CreateType();
            __instance = Activator.CreateInstance(__type);
        }

        /// <summary>
        /// Assigns the values.
        /// </summary>
        /// <param name="fieldProperities">The field properities.</param>
        public void AssignValues(FieldProperties[] fieldProperities)
        {
            // Property n receives the value for array element n. The array must therefore be no
            // longer than the count passed to CreateProperities, or the matching StaticIndex
            // property will not exist.
            for (int n = 0; n < fieldProperities.Length; n++)
            {
                string props = "StaticIndex" + n.ToString();
                string val = MELRILIX.Print.FxControlLibrary.Lite.Utils.FormattingHelper.GetXoutFormattedValue(fieldProperities[n]);
                __type.InvokeMember(props, BindingFlags.SetProperty, null, __instance, new object[] {val});
            }
        }
    }
}
