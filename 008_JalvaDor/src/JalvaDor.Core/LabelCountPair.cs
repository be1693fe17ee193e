/*
 * Holds a fixed label, count and tag behind the NamedDisposable base, with one getter for each.
 * The private constructor reads the three fields back under the same three resource-text keys that
 * SerializeFields writes them with, so the keys and value types must stay in step on both sides.
 * Dispose forwards to DisposeCore, which releases nothing, and then suppresses finalization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;


internal sealed class LabelCountPair : NamedDisposable {
    
    private string label;
    
    private int count;
    
    private string tag;
    
    public LabelCountPair(string label, int count, string tag) {
        this.label = label;
        this.count = count;
        this.tag = tag;
    }
    
    /// <summary>
    /// Restores label, count and tag in the same order and with the same keys SerializeFields uses,
    /// so changing one side alone breaks reading old data.
    /// </summary>
    private LabelCountPair(SerializationInfo info, StreamingContext context) {
        this.label = info.GetString(ResourceStrings.GetResourceText(461361183));
        this.count = info.GetInt32(ResourceStrings.GetResourceText(461361156));
        this.tag = info.GetString(ResourceStrings.GetResourceText(461361204));
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override string GetLabel() {
        return this.label;
    }
    
    public string GetTag() {
        return this.tag;
    }
    
    public int GetCount() {
        return this.count;
    }
    
    public sealed override void Dispose() {
        this.DisposeCore(true);
        GC.SuppressFinalize(this);
    }
    
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
    private void SerializeFields(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        info.AddValue(ResourceStrings.GetResourceText(461361183), this.label);
        info.AddValue(ResourceStrings.GetResourceText(461361156), this.count);
        info.AddValue(ResourceStrings.GetResourceText(461361204), this.tag);
    }
    
    private void DisposeCore(bool disposing) {
    }
}
