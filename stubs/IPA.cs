// Stand-in for BSIPA, the game's plug-in loader (namespace IPA): its attributes, logger, config and
// reflection helpers, and the loader's part: read a plug-in's embedded manifest.json, construct its
// [Plugin] class through the [Init] constructor and call [OnEnable] and [OnDisable]. Nothing is saved.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace IPA
{
    public enum RuntimeOptions { SingleStartInit }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        /// <summary>
        /// The runtime option is dropped; BSIPA keeps it on the attribute.
        /// </summary>
        public PluginAttribute(RuntimeOptions runtimeOptions) { }
    }
    public sealed class InitAttribute : Attribute { }
    public sealed class OnEnableAttribute : Attribute { }
    public sealed class OnDisableAttribute : Attribute { }
}

namespace IPA.Logging
{
    /// <summary>
    /// Only Debug exists here; BSIPA's logger has other levels too.
    /// </summary>
    public class Logger
    {
        readonly string name;
        public Logger(string name) { this.name = name; }
        public void Debug(string message) => Console.WriteLine($"[DEBUG @ {name}] {message}");
        public void Debug(Exception e) => Debug(e.ToString());
    }
}

namespace IPA.Config
{
    public class Config { }
}

namespace IPA.Config.Stores
{
    public static class GeneratedStore
    {
        // A new instance holding the type's own defaults.
        public static T Generated<T>(this IPA.Config.Config config) where T : class => (T)Activator.CreateInstance(typeof(T), true);
    }
}

namespace IPA.Loader
{
    [DataContract]
    public class PluginMetadata
    {
        [DataMember(Name = "name")] public string Name { get; private set; }
        [DataMember(Name = "version")] public string HVersion { get; private set; }
    }

    public class PluginLoader
    {
        public PluginMetadata Metadata { get; }
        public object Plugin { get; }

        public PluginLoader(Assembly assembly)
        {
            string manifest = assembly.GetManifestResourceNames().First(n => n.EndsWith("manifest.json"));
            using (var stream = assembly.GetManifestResourceStream(manifest))
                Metadata = (PluginMetadata)new DataContractJsonSerializer(typeof(PluginMetadata)).ReadObject(stream);
            Type type = assembly.GetTypes().Single(t => t.IsDefined(typeof(PluginAttribute)));
            ConstructorInfo init = type.GetConstructors().Single(c => c.IsDefined(typeof(InitAttribute)));
            object[] available = { new Logging.Logger(Metadata.Name), new Config.Config(), Metadata };
            Plugin = init.Invoke(init.GetParameters().Select(p => available.First(p.ParameterType.IsInstanceOfType)).ToArray());
        }

        public void Enable() => Call<OnEnableAttribute>();
        public void Disable() => Call<OnDisableAttribute>();
        void Call<T>() where T : Attribute =>
            Plugin.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.IsDefined(typeof(T)))?.Invoke(Plugin, null);
    }
}

namespace IPA.Utilities
{
    public static class ReflectionUtil
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public static U GetField<U, T>(T obj, string fieldName) => (U)typeof(T).GetField(fieldName, Fields).GetValue(obj);
        public static void SetField<T, U>(T obj, string fieldName, U value) => typeof(T).GetField(fieldName, Fields).SetValue(obj, value);
    }
}
