/*
 * Wraps one int bit mask. Enable sets bits with OR, Disable clears them with AND NOT, ToggleFlags
 * flips them, and the Is methods test whether all or some of the given bits are set or clear. Test
 * runs a fixed sequence on a new instance and logs each result in binary.
 */
using UnityEngine;
using System;

/// <summary>
/// This is a simple implementation of flag int. Makes it aligned with the bit operators in human reading form.
/// Flag data can be passed by reference if needed.
/// </summary>
public class FlagInt
{
    /// <summary>
    /// Public, so callers can read or assign the raw mask directly. A value of 0 means every flag
    /// is clear.
    /// </summary>
    public int flags = 0;
    public FlagInt ()
    {
    }

    public void Reset()
    {
        this.flags = 0;
    }
    
    public void Enable(int inFlags)
    {
        this.flags = this.flags | inFlags;
    }

    public void Disable(int inFlags)
    {
        this.flags = this.flags & ~inFlags;
    }

    /// <summary>
    /// Flips exactly the bits in inFlags. common holds those already set, notCommon holds those
    /// clear that become set, and clearedFlags removes all of inFlags before they are joined. For
    /// flags 1010 and inFlags 0110: common is 0010, notCommon 0100, cleared 1000, result 1100,
    /// which equals flags ^ inFlags.
    /// </summary>
    public void ToggleFlags(int inFlags)
    {
        int common = this.flags & inFlags;
        int notCommon = common ^ inFlags;
        int clearedFlags = this.flags & ~inFlags;
        this.flags = clearedFlags | notCommon;
    }

    /// <summary>
    /// True only if every bit of inFlags is set. An inFlags of 0 always gives true.
    /// </summary>
    public bool IsEnabled(int inFlags)
    {
        return (this.flags & inFlags) == inFlags;
    }

    /// <summary>
    /// True only if every bit of inFlags is clear. With inFlags 0 both this and IsEnabled return
    /// true.
    /// </summary>
    public bool IsDisabled(int inFlags)
    {
        return (~this.flags & inFlags) == inFlags;
    }
    
    public bool IsSomeEnabled(int inFlags)
    {
        // Tests the shared bits with > 0. If the only shared bit is bit 31 the value is negative,
        // and this returns false.
        return (this.flags & inFlags) > 0;
    }

    /// <summary>
    /// Same &gt; 0 test on the clear bits, so a clear bit 31 on its own gives false.
    /// </summary>
    public bool IsSomeDisabled(int inFlags)
    {
        return (~this.flags & inFlags) > 0;
    }

    /// <summary>
    /// Binary text without leading zeros: 5 gives "101" and 0 gives "0".
    /// </summary>
    public string GetBinaryString()
    {
        return Convert.ToString(this.flags, 2);
    }

    #region test
    /// <summary>
    /// After the first four adds f is 1111, so 0x5 (101) is all set while 0x40 and 0x81 are not,
    /// though 0x81 is partly set. After all eight adds and four removes f is 11110000. Toggling
    /// 0x18 clears bit 4 and sets bit 3, giving 11101000.
    /// </summary>
    public void Test()
    {
        FlagInt f = new FlagInt();

        TestAddFlag(ref f, 0x1);
        TestAddFlag(ref f, 0x2);
        TestAddFlag(ref f, 0x4);
        TestAddFlag(ref f, 0x8);
        TestIfFlagsEnabled(ref f, 0x1);
        TestIfFlagsEnabled(ref f, 0x2);
        TestIfFlagsEnabled(ref f, 0x40);
        TestIfFlagsEnabled(ref f, 0x5);
        TestIfFlagsEnabled(ref f, 0x81);
        TestIfSomeFlagsEnabled(ref f, 0x81);
        TestAddFlag(ref f, 0x10);
        TestAddFlag(ref f, 0x20);
        TestAddFlag(ref f, 0x40);
        TestAddFlag(ref f, 0x80);

        TestRemoveFlag(ref f, 0x1);
        TestRemoveFlag(ref f, 0x2);
        TestRemoveFlag(ref f, 0x4);
        TestRemoveFlag(ref f, 0x8);
        TestIfFlagsDisabled(ref f, 0x1);
        TestIfFlagsDisabled(ref f, 0x41);
        TestIfSomeFlagsDisabled(ref f, 0x41);
        TestIfSomeFlagsDisabled(ref f, 0x6);
        TestToggleFlags(ref f, 0x18);
        TestRemoveFlag(ref f, 0x10);
        TestRemoveFlag(ref f, 0x20);
        TestRemoveFlag(ref f, 0x40);
        TestRemoveFlag(ref f, 0x80);
    }

    /// <summary>
    /// Each helper logs the mask in binary around one call, so every step of Test can be checked in
    /// the log.
    /// </summary>
    private void TestAddFlag(ref FlagInt f, int flag)
    {
        string message = "About to add " + Convert.ToString(flag, 2);
        message += "\n\tf before add = " + f.GetBinaryString();
        f.Enable(flag);
        message += "\n\tf after add = " + f.GetBinaryString();
        
        Debug.Log(message);
    }

    private void TestRemoveFlag(ref FlagInt f, int flag)
    {
        string message = "About to remove " + Convert.ToString(flag, 2);
        message += "\n\tf before remove = " + f.GetBinaryString();
        f.Disable(flag);
        message += "\n\tf after remove = " + f.GetBinaryString();
        
        Debug.Log(message);       
    }

    private void TestIfFlagsEnabled(ref FlagInt f, int inFlags)
    {
        string message = "About to test if all bits in " + Convert.ToString(inFlags, 2) + " is enabled";
        bool ret = f.IsEnabled(inFlags);
        message += "\n\tf = " + f.GetBinaryString() + " (return " + ret + ")";
        Debug.Log(message);
    }

    private void TestIfFlagsDisabled(ref FlagInt f, int inFlags)
    {
        string message = "About to test if all bits in " + Convert.ToString(inFlags, 2) + " is disabled";
        bool ret = f.IsDisabled(inFlags);
        message += "\n\tf = " + f.GetBinaryString() + " (return " + ret + ")";
        Debug.Log(message);
    }

    private void TestIfSomeFlagsEnabled(ref FlagInt f, int inFlags)
    {
        string message = "About to test if some bits in " + Convert.ToString(inFlags, 2) + " is enabled";
        bool ret = f.IsSomeEnabled(inFlags);
        message += "\n\tf = " + f.GetBinaryString() + " (return " + ret + ")";
        Debug.Log(message);
    }

    private void TestIfSomeFlagsDisabled(ref FlagInt f, int inFlags)
    {
        string message = "About to test if some bits in " + Convert.ToString(inFlags, 2) + " is disabled";
        bool ret = f.IsSomeDisabled(inFlags);
        message += "\n\tf = " + f.GetBinaryString() + " (return " + ret + ")";
        Debug.Log(message);
    }

    private void TestToggleFlags(ref FlagInt f, int inFlags)
    {
        string message = "About to toggle " + Convert.ToString(inFlags, 2);
        message += "\n\tf before toggle = " + f.GetBinaryString();
        f.ToggleFlags(inFlags);
        message += "\n\tf after toggle = " + f.GetBinaryString();
        Debug.Log(message);

    }
    #endregion
}
