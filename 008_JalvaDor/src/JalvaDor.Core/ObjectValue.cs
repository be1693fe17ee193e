/// <summary>
/// Holds any object as the ValueBase kind with code 16 and stores boxed input unchanged. CopyFrom
/// takes the source's GetBoxedValue result and its cmf value, while Clone copies the reference, so
/// a clone and its original share one mutable object.
/// </summary>
internal sealed class ObjectValue : ValueBase {
    
    private object value;
    
    public ObjectValue() : 
            base(16) {
    }
    
    public object GetValue() {
        return this.value;
    }
    
    public void SetValue(object value) {
        this.value = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override object GetBoxedValue() {
        return this.GetValue();
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override void SetBoxedValue(object value) {
        this.SetValue(value);
    }
    
    public override ValueBase CopyFrom(ValueBase source) {
        this.pv(source.cmf());
        this.SetValue(source.GetBoxedValue());
        return this;
    }
    
    public override ValueBase Clone() {
        ObjectValue clone = new ObjectValue();
        clone.SetValue(this.value);
        clone.pv(this.cmf());
        return clone;
    }
}
