/*
 * Checks how DeviceItemInReceiver and MarkerItemInReceiver parse semicolon-separated lines: which
 * serials each list accepts, and when a marker line is a group.
 */
using JalroLio;
using PrineraConsts;

namespace BelleVan.Tests.JalroLio;

public class ReceiverItemsTests
{
    [Theory]
    [InlineData("12012673;5;1;AB12", TypePrefixFw.LSWL, true)]
    [InlineData("13000001;5;2;AB12", TypePrefixFw.AMWL, true)]
    [InlineData("13000001;5;1;AB12", TypePrefixFw.LSWL, false)]
    [InlineData("8600015;5;1;AB12", TypePrefixFw.LSWL, false)]
    public void SensorItem_AcceptedOnlyForItsFamilysList(string line, TypePrefixFw list, bool accepted)
    {
        // An accepted line takes the list's TypePrefixFw. A refused line throws ArgumentException,
        // as 13000001 does when offered to the LSWL list.
        if (accepted)
            Assert.Equal(list, DeviceItemInReceiver.ParseFromString(0, line, list).TypePrefixFw);
        else
            Assert.Throws<ArgumentException>(() => DeviceItemInReceiver.ParseFromString(0, line, list));
    }

    [Theory]
    [InlineData("8600015;1;10", false)]
    [InlineData("25;0;5", true)]
    public void MarkerItem_SerialOrGroup(string line, bool isGroup)
    {
        Assert.Equal(isGroup, MarkerItemInReceiver.ParseFromString(0, line).IsGroup);
    }

    [Theory]
    [InlineData("26;0;5")]
    [InlineData("12012673;0;5")]
    public void MarkerItem_NeitherMarkerSerialNorGroup_Rejected(string line)
    {
        Assert.Throws<ArgumentException>(() => MarkerItemInReceiver.ParseFromString(0, line));
    }
}
