// A stand-in for the Unity host: the inline style of an element; values are stored, not laid out.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleEnum<Wrap> flexWrap { get; set; }
        StyleFloat flexGrow { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength maxHeight { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength marginRight { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength marginBottom { get; set; }
        StyleLength paddingLeft { get; set; }
        StyleLength paddingRight { get; set; }
        StyleLength paddingTop { get; set; }
        StyleLength paddingBottom { get; set; }
        StyleLength borderTopLeftRadius { get; set; }
        StyleLength borderTopRightRadius { get; set; }
        StyleLength borderBottomLeftRadius { get; set; }
        StyleLength borderBottomRightRadius { get; set; }
        StyleFloat opacity { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleRotate rotate { get; set; }
        StyleList<TimeValue> transitionDuration { get; set; }
    }

    internal sealed class InlineStyle : IStyle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        internal T Get<T>(string key) => _values.TryGetValue(key, out object v) ? (T)v : default;
        internal bool Has(string key) => _values.ContainsKey(key);
        internal void Set<T>(string key, T value) => _values[key] = value;
        public StyleEnum<DisplayStyle> display { get => Get<StyleEnum<DisplayStyle>>("display"); set => Set("display", value); }
        public StyleEnum<FlexDirection> flexDirection { get => Get<StyleEnum<FlexDirection>>("flexDirection"); set => Set("flexDirection", value); }
        public StyleEnum<Wrap> flexWrap { get => Get<StyleEnum<Wrap>>("flexWrap"); set => Set("flexWrap", value); }
        public StyleFloat flexGrow { get => Get<StyleFloat>("flexGrow"); set => Set("flexGrow", value); }
        public StyleLength width { get => Get<StyleLength>("width"); set => Set("width", value); }
        public StyleLength height { get => Get<StyleLength>("height"); set => Set("height", value); }
        public StyleLength maxHeight { get => Get<StyleLength>("maxHeight"); set => Set("maxHeight", value); }
        public StyleLength marginLeft { get => Get<StyleLength>("marginLeft"); set => Set("marginLeft", value); }
        public StyleLength marginRight { get => Get<StyleLength>("marginRight"); set => Set("marginRight", value); }
        public StyleLength marginTop { get => Get<StyleLength>("marginTop"); set => Set("marginTop", value); }
        public StyleLength marginBottom { get => Get<StyleLength>("marginBottom"); set => Set("marginBottom", value); }
        public StyleLength paddingLeft { get => Get<StyleLength>("paddingLeft"); set => Set("paddingLeft", value); }
        public StyleLength paddingRight { get => Get<StyleLength>("paddingRight"); set => Set("paddingRight", value); }
        public StyleLength paddingTop { get => Get<StyleLength>("paddingTop"); set => Set("paddingTop", value); }
        public StyleLength paddingBottom { get => Get<StyleLength>("paddingBottom"); set => Set("paddingBottom", value); }
        public StyleLength borderTopLeftRadius { get => Get<StyleLength>("borderTopLeftRadius"); set => Set("borderTopLeftRadius", value); }
        public StyleLength borderTopRightRadius { get => Get<StyleLength>("borderTopRightRadius"); set => Set("borderTopRightRadius", value); }
        public StyleLength borderBottomLeftRadius { get => Get<StyleLength>("borderBottomLeftRadius"); set => Set("borderBottomLeftRadius", value); }
        public StyleLength borderBottomRightRadius { get => Get<StyleLength>("borderBottomRightRadius"); set => Set("borderBottomRightRadius", value); }
        public StyleFloat opacity { get => Get<StyleFloat>("opacity"); set => Set("opacity", value); }
        public StyleBackground backgroundImage { get => Get<StyleBackground>("backgroundImage"); set => Set("backgroundImage", value); }
        public StyleRotate rotate { get => Get<StyleRotate>("rotate"); set => Set("rotate", value); }
        public StyleList<TimeValue> transitionDuration { get => Get<StyleList<TimeValue>>("transitionDuration"); set => Set("transitionDuration", value); }
    }
}
