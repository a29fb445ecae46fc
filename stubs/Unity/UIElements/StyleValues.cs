// A stand-in for the Unity host: style values and the enums they take.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex = 0, None = 1 }
    public enum FlexDirection { Column = 0, ColumnReverse = 1, Row = 2, RowReverse = 3 }
    public enum Wrap { NoWrap = 0, Wrap = 1, WrapReverse = 2 }
    public enum PickingMode { Position = 0, Ignore = 1 }
    public enum StyleKeyword { Undefined = 0, Null = 1, Auto = 2, None = 3, Initial = 4 }
    public enum LengthUnit { Pixel = 0, Percent = 1 }
    public enum AngleUnit { Degree = 0, Gradian = 1, Radian = 2, Turn = 3 }
    public enum TimeUnit { Second = 0, Millisecond = 1 }

    public struct Length : IEquatable<Length>
    {
        public float value { get; set; }
        public LengthUnit unit { get; set; }

        public Length(float value) : this(value, LengthUnit.Pixel) { }

        public Length(float value, LengthUnit unit)
        {
            this.value = value;
            this.unit = unit;
        }

        public static implicit operator Length(float value) => new Length(value);
        public static bool operator ==(Length a, Length b) => a.Equals(b);
        public static bool operator !=(Length a, Length b) => !a.Equals(b);
        public bool Equals(Length other) => value == other.value && unit == other.unit;
        public override bool Equals(object obj) => obj is Length l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(value, unit);
        public override string ToString() => unit == LengthUnit.Percent ? value + "%" : value + "px";
    }

    public struct StyleLength : IEquatable<StyleLength>
    {
        public Length value { get; set; }
        public StyleKeyword keyword { get; set; }

        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(StyleKeyword keyword) { value = default; this.keyword = keyword; }

        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
        public static bool operator ==(StyleLength a, StyleLength b) => a.Equals(b);
        public static bool operator !=(StyleLength a, StyleLength b) => !a.Equals(b);
        public bool Equals(StyleLength other) => value == other.value && keyword == other.keyword;
        public override bool Equals(object obj) => obj is StyleLength s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
    }

    public struct StyleFloat : IEquatable<StyleFloat>
    {
        public float value { get; set; }
        public StyleKeyword keyword { get; set; }

        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword keyword) { value = 0; this.keyword = keyword; }

        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
        public static bool operator ==(StyleFloat a, StyleFloat b) => a.Equals(b);
        public static bool operator !=(StyleFloat a, StyleFloat b) => !a.Equals(b);
        public bool Equals(StyleFloat other) => value == other.value && keyword == other.keyword;
        public override bool Equals(object obj) => obj is StyleFloat s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value { get; set; }
        public StyleKeyword keyword { get; set; }

        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword keyword) { value = default; this.keyword = keyword; }

        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
        public bool Equals(StyleEnum<T> other) => EqualityComparer<T>.Default.Equals(value, other.value) && keyword == other.keyword;
        public override bool Equals(object obj) => obj is StyleEnum<T> s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct Background
    {
        public Texture2D texture { get; set; }
        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
    }

    public struct StyleBackground
    {
        public Background value { get; set; }
        public StyleKeyword keyword { get; set; }

        public StyleBackground(Texture2D v) { value = Background.FromTexture2D(v); keyword = StyleKeyword.Undefined; }
        public StyleBackground(Background v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleBackground(StyleKeyword keyword) { value = default; this.keyword = keyword; }

        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);
        public static implicit operator StyleBackground(Background v) => new StyleBackground(v);
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
    }

    public struct Angle
    {
        private readonly float _value;
        private readonly AngleUnit _unit;

        public Angle(float value) : this(value, AngleUnit.Degree) { }
        public Angle(float value, AngleUnit unit) { _value = value; _unit = unit; }

        public float value => _value;
        public AngleUnit unit => _unit;
    }

    public struct Rotate
    {
        public Angle angle { get; set; }
        public Rotate(Angle angle) { this.angle = angle; }
    }

    public struct StyleRotate
    {
        public Rotate value { get; set; }
        public StyleKeyword keyword { get; set; }

        public StyleRotate(Rotate v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleRotate(StyleKeyword keyword) { value = default; this.keyword = keyword; }
        public static implicit operator StyleRotate(Rotate v) => new StyleRotate(v);
    }

    public struct TimeValue
    {
        public float value { get; set; }
        public TimeUnit unit { get; set; }

        public TimeValue(float value) : this(value, TimeUnit.Second) { }
        public TimeValue(float value, TimeUnit unit) { this.value = value; this.unit = unit; }
        public static implicit operator TimeValue(float v) => new TimeValue(v);
    }

    public struct StyleList<T>
    {
        public List<T> value { get; set; }
        public StyleKeyword keyword { get; set; }

        public StyleList(List<T> v) { value = v; keyword = StyleKeyword.Undefined; }
        public static implicit operator StyleList<T>(List<T> v) => new StyleList<T>(v);
    }

    /// <summary>
    /// The style values after layout. Nothing is laid out here: lengths come from the inline style
    /// when it holds pixels, and are 0 otherwise.
    /// </summary>
    public interface IResolvedStyle
    {
        float width { get; }
        float height { get; }
        float opacity { get; }
        DisplayStyle display { get; }
    }
}
