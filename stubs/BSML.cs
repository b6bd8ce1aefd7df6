// Stand-in for BeatSaberMarkupLanguage (BSML), the game's UI markup library: main-menu buttons, flow
// presentation, and views read from a .bsml resource whose values and actions are bound to the view's
// [UIValue] and [UIAction] members. The host lists the controls, sets their values and clicks them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BeatSaberMarkupLanguage.Attributes;
using BeatSaberMarkupLanguage.Parser;
using HMUI;
using UnityEngine;

namespace BeatSaberMarkupLanguage
{
    public static class BeatSaberUI
    {
        static MainFlowCoordinator main;
        /// <summary>
        /// Creates its own MainFlowCoordinator on first use; the real BSML property looks up the
        /// game's existing one.
        /// </summary>
        public static MainFlowCoordinator MainFlowCoordinator => main != null ? main : (main = CreateFlowCoordinator<MainFlowCoordinator>());

        public static T CreateFlowCoordinator<T>() where T : FlowCoordinator => new GameObject(typeof(T).Name).AddComponent<T>();
        public static T CreateViewController<T>() where T : ViewController => new GameObject(typeof(T).Name).AddComponent<T>();

        /// <summary>
        /// Only links the child and activates it; the real call also shows the child's views on
        /// screen with a transition.
        /// </summary>
        public static void PresentFlowCoordinator(FlowCoordinator parent, FlowCoordinator flowCoordinator)
        {
            parent.childFlowCoordinator = flowCoordinator;
            flowCoordinator.Activate();
        }
        /// <summary>
        /// Only unlinks a matching child; the real call also removes the child's views from the
        /// screen.
        /// </summary>
        public static void DismissFlowCoordinator(FlowCoordinator parent, FlowCoordinator flowCoordinator)
        {
            if (parent.childFlowCoordinator == flowCoordinator) parent.childFlowCoordinator = null;
        }
    }
}

namespace BeatSaberMarkupLanguage.MenuButtons
{
    public class MenuButton
    {
        public string Text { get; }
        public Action OnClick { get; }
        /// <summary>
        /// The hover hint is dropped; the real MenuButton keeps it as HoverHint and shows it on
        /// hover.
        /// </summary>
        public MenuButton(string text, string hoverHint, Action onClick) { Text = text; OnClick = onClick; }
    }

    public class MenuButtons
    {
        readonly List<MenuButton> buttons = new List<MenuButton>();
        public static MenuButtons instance { get; } = new MenuButtons();
        public IReadOnlyList<MenuButton> Buttons => buttons;
        public void RegisterButton(MenuButton button) => buttons.Add(button);
        public void UnregisterButton(MenuButton button) => buttons.Remove(button);
    }
}

namespace BeatSaberMarkupLanguage.Attributes
{
    public class UIValueAttribute : Attribute
    {
        public string id { get; }
        public UIValueAttribute(string id) { this.id = id; }
    }
    public class UIActionAttribute : Attribute
    {
        public string id { get; }
        public UIActionAttribute(string id) { this.id = id; }
    }
    public class UIParamsAttribute : Attribute { }
    public class ViewDefinitionAttribute : Attribute
    {
        public string Definition { get; }
        public ViewDefinitionAttribute(string definition) { Definition = definition; }
    }
}

namespace BeatSaberMarkupLanguage.ViewControllers
{
    public abstract class BSMLAutomaticViewController : ViewController
    {
        public BSMLParserParams ParserParams { get; private set; }
        protected override void DidActivate(bool firstActivation, bool addedToHierarchy, bool screenSystemEnabling)
        {
            if (firstActivation) ParserParams = BSMLParserParams.Parse(this);
        }
    }
}

namespace BeatSaberMarkupLanguage.Parser
{
    public class BSMLParserParams
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        public List<BSMLControl> Controls { get; } = new List<BSMLControl>();

        // "cancel" makes every bound control read its value again.
        public void EmitEvent(string id)
        {
            // Ids other than cancel do nothing here; the real EmitEvent runs whatever is
            // registered for any id.
            if (id == "cancel") foreach (BSMLControl control in Controls) control.Refresh();
        }

        // Reads the view named by the host's [ViewDefinition] from the host's assembly and binds it.
        internal static BSMLParserParams Parse(object host)
        {
            Type type = host.GetType();
            string resource = type.GetCustomAttribute<ViewDefinitionAttribute>().Definition;
            XDocument document;
            using (var stream = type.Assembly.GetManifestResourceStream(resource)
                ?? throw new InvalidOperationException($"No resource {resource} in {type.Assembly.GetName().Name}"))
                document = XDocument.Load(stream);
            MemberInfo Find<T>(string id, Func<T, string> idOf) where T : Attribute =>
                type.GetMembers(Members).FirstOrDefault(m => m.GetCustomAttribute<T>() is T a && idOf(a) == id)
                ?? throw new InvalidOperationException($"No {typeof(T).Name} '{id}' in {type.Name}");

            var result = new BSMLParserParams();
            foreach (XElement element in document.Descendants())
            {
                string valueId = (string)element.Attribute("value") ?? element.Attributes().Select(a => a.Value).FirstOrDefault(v => v.StartsWith("~"))?.Substring(1);
                string actionId = (string)element.Attribute("on-click");
                if (valueId == null && actionId == null) continue;
                result.Controls.Add(new BSMLControl(element.Name.LocalName, valueId ?? actionId, (string)element.Attribute("text"), host,
                    valueId == null ? null : Find<UIValueAttribute>(valueId, a => a.id),
                    actionId == null ? null : (MethodInfo)Find<UIActionAttribute>(actionId, a => a.id)));
            }
            foreach (FieldInfo field in type.GetFields(Members).Where(f => f.IsDefined(typeof(UIParamsAttribute))))
                field.SetValue(host, result);
            return result;
        }
    }

    public class BSMLControl
    {
        readonly object host;
        readonly MemberInfo value;
        readonly MethodInfo action;
        public string Tag { get; }
        public string Id { get; }
        public string Text { get; }
        // The value the control shows.
        public object Value { get; private set; }

        internal BSMLControl(string tag, string id, string text, object host, MemberInfo value, MethodInfo action)
        {
            Tag = tag; Id = id; Text = text; this.host = host; this.value = value; this.action = action;
            Refresh();
        }

        public void Refresh()
        {
            if (value != null) Value = value is PropertyInfo p ? p.GetValue(host) : ((FieldInfo)value).GetValue(host);
        }

        // The player changes the control's value.
        public void Set(object newValue)
        {
            Value = newValue;
            if (value is PropertyInfo p) p.SetValue(host, newValue); else ((FieldInfo)value).SetValue(host, newValue);
        }

        // The player clicks; an action that throws is logged and the UI goes on.
        public void Click()
        {
            try { action.Invoke(host, null); }
            catch (TargetInvocationException e) { Console.WriteLine($"[BSML] {Id} failed: {e.InnerException.GetType().Name}: {e.InnerException.Message}"); }
        }

        public override string ToString() => Value == null ? $"{Tag} {Id}" : $"{Tag} {Id} ({Text}) = {Value}";
    }
}
