using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Windin.Host
{
    /// <summary>
    /// The scripts' static state (event subscribers, cached objects) as a new player process starts with it:
    /// read once before the first scene, put back before each later one.
    /// </summary>
    internal static class GameStatics
    {
        private static List<(FieldInfo field, object value)> initial;

        public static void Restore()
        {
            if (initial == null)
            {
                initial = new List<(FieldInfo, object)>();
                foreach (var type in typeof(TurnManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initial.Add((f, f.GetValue(null)));
                }
                return;
            }
            foreach (var (field, value) in initial) field.SetValue(null, value);
        }
    }
}
