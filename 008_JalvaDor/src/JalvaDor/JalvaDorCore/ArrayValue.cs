/*
 * Wraps a System.Array as a value of kind 2. It can be read and written through the untyped Value
 * property, cloned, or filled from another array value or from an object value of kind 16 that
 * holds an array.
 */
using System;

internal sealed class ArrayValue : ValueBase
{
    private System.Array content;

    public ArrayValue()
        : base(2)
    {
    }

    public System.Array Content
    {
        get { return content; }
        set { content = value; }
    }

    public override object Value
    {
        get { return Content; }
        set { Content = (System.Array)value; }
    }

    /// <summary>
    /// The clone shares the same array instance rather than copying its elements, and it takes over
    /// the options.
    /// </summary>
    public override ValueBase Clone()
    {
        ArrayValue clone = new ArrayValue();
        clone.Content = content;
        clone.SetOptions(GetOptions());
        return clone;
    }

    public override ValueBase CopyFrom(ValueBase value)
    {
        this.SetOptions(value.GetOptions());
        switch (value.GetKind())
        {
            case 2:
                Content = ((ArrayValue)value).Content;
                break;

            case 16:
                Content = (System.Array)((ObjectValue)value).GetValue();
                break;

            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
