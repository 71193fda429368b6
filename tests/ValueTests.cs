/*
 * Checks Int32Value and NativeUIntValue. Combine copies the value and target type from a source of
 * an accepted kind and throws ArgumentOutOfRangeException otherwise. Clone gives an independent
 * copy, and NativeUIntValue boxes its UIntPtr.
 */
using System;
using Xunit;

public class ValueTests
{
    [Fact]
    public void Int32ValueCombinesOnlyAnotherInt32Value()
    {
        var source = new Int32Value();
        source.SetStoredValue(42);
        source.SetTargetType(typeof(int));
        var target = new Int32Value();

        // Combine changes the target and returns the same object; a NativeUIntValue source is
        // refused.
        Assert.Same(target, target.Combine(source));
        Assert.Equal(42, target.GetStoredValue());
        Assert.Equal(typeof(int), target.GetTargetType());
        Assert.Throws<ArgumentOutOfRangeException>(() => target.Combine(new NativeUIntValue()));
    }

    [Fact]
    public void Int32ValueCloneIsEqualAndSeparate()
    {
        var value = new Int32Value();
        value.SetStoredValue(7);
        value.SetTargetType(typeof(short));

        var copy = (Int32Value) value.Clone();
        // Changing the original after cloning shows the copy keeps its own value and target type.
        value.SetStoredValue(8);

        Assert.Equal(7, copy.GetStoredValue());
        Assert.Equal(typeof(short), copy.GetTargetType());
    }

    [Fact]
    public void NativeUIntValueCombineConvertsEachListedKind()
    {
        var flag = new BooleanNode();
        flag.SetValue(true);
        var number = new LongVariant();
        number.SetValue(5);
        var letter = new BooleanVariant();
        letter.SetValue('A');
        var single = new FloatVariant();
        single.SetValue(7.9f);
        var day = new EnumNode();
        day.SetEnumValue(DayOfWeek.Tuesday);
        var uint16 = new UInt16Value();
        uint16.SetValue(3);
        var uint32 = new UInt32Value();
        uint32.SetValue(4);
        var byteValue = new ByteVariant();
        byteValue.SetValue(6);
        var uint64 = new UlongVariant();
        uint64.SetValue(9);
        var real = new DoubleVariant();
        real.SetValue(8.5);
        var native = new NativeUIntValue();
        native.SetNativeValue(new UIntPtr(11));

        // Each source kind converts to ulong. True gives 1, 'A' gives 65, 7.9f is truncated to 7,
        // Tuesday gives 2 and 8.5 is truncated to 8.
        var sources = new ExpressionBase[] {flag, number, letter, single, day, uint16, uint32, byteValue, uint64, real, native};
        var results = new ulong[] {1, 5, 65, 7, 2, 3, 4, 6, 9, 8, 11};
        for (int i = 0; i < sources.Length; i++)
        {
            // The target type is set on every source so the test can check that Combine copies it.
            sources[i].SetTargetType(typeof(ulong));
            var target = new NativeUIntValue();
            target.Combine(sources[i]);
            Assert.Equal(results[i], target.GetNativeValue().ToUInt64());
            Assert.Equal(typeof(ulong), target.GetTargetType());
        }
    }

    [Fact]
    public void NativeUIntValueRefusesUnlistedKind()
    {
        // Int32 is not among the kinds NativeUIntValue accepts, so Combine throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => new NativeUIntValue().Combine(new Int32Value()));
    }

    [Fact]
    public void NativeUIntValueBoxesAndClones()
    {
        var value = new NativeUIntValue();
        // SetValue(object) takes a boxed UIntPtr; setting 13 on the original later leaves the
        // clone at 12.
        value.SetValue((object) new UIntPtr(12));
        value.SetTargetType(typeof(uint));

        var copy = (NativeUIntValue) value.Clone();
        value.SetNativeValue(new UIntPtr(13));

        Assert.Equal(new UIntPtr(12), copy.GetBoxedValue());
        Assert.Equal(typeof(uint), copy.GetTargetType());
    }
}
