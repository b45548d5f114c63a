using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;

namespace ConfigurerProjects.Tests
{
    public class Scan
    {
        private readonly ITestOutputHelper _output;
        public Scan(ITestOutputHelper output) { _output = output; }

        [Fact]
        public void Members()
        {
            var c = Configurer.ExeFolder;
            var missing = new SortedSet<string>();
            var files = new[] { Path.Combine(c, "FenleLix.exe") }.Concat(Directory.GetFiles(Path.Combine(c, "Plugins"))).Concat(Directory.GetFiles(Path.Combine(c, "Communications")));
            foreach (var f in files)
            {
                Type[] types;
                try { types = Assembly.LoadFrom(f).GetTypes(); }
                catch (ReflectionTypeLoadException e) { foreach (var l in e.LoaderExceptions) missing.Add(Path.GetFileName(f) + " T " + l.Message); types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    try
                    {
                        foreach (var m in t.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                        {
                            try
                            {
                                if (m is MethodBase mb) { mb.GetParameters(); m.IsDefined(typeof(ObsoleteAttribute), false); }
                                if (m is MethodInfo mi) { var r = mi.ReturnType; }
                                if (m is PropertyInfo p) { var r = p.PropertyType; p.GetIndexParameters(); }
                                if (m is FieldInfo fi) { var r = fi.FieldType; }
                            }
                            catch (Exception e) { missing.Add(Path.GetFileName(f) + " M " + e.Message); }
                        }
                    }
                    catch (Exception e) { missing.Add(Path.GetFileName(f) + " " + t.Name + " " + e.Message); }
                }
            }
            foreach (var m in missing) _output.WriteLine(m);
        }
    }
}
