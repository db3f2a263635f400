using System;
using TotalSecurity.Views;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// Rules of the user interface's small parts that run without a window: the enum texts the
    /// views show, and the time picker's text form of a time.
    /// </summary>
    public class UiLogicTests
    {
        // EnumToTextConverter itself implements WPF's IValueConverter, which Mono cannot load:
        // these are the readers it picks by mode (1: StringValue, 2/3/5: AlternateValue,
        // 4: LocalizedString), over the UI's own enum texts.
        [Fact]
        public void EnumTextIsTheMembersAttributeOfEachKindElseItsName()
        {
            Enum alert = ProtectionEnums.ProtectionAlert.PRODUCT_EXPIRED;
            Assert.Equal("IDS_PROT_DISBALE", EnumHelper.GetDescription(alert));
            Assert.Equal("IDS_PRODUCT_EXPIRED_DES", EnumHelper.GetText<AlternateValueAttribute>(alert));
            Assert.Equal("IDS_PRODUCT_TRIAL_DES", EnumHelper.GetText<LocalizedStringAttribute>(alert));
            Assert.Equal("ONACCESS_OFF", EnumHelper.GetText<LocalizedStringAttribute>(ProtectionEnums.ProtectionAlert.ONACCESS_OFF));
            Assert.Equal("InfectionFound", EnumHelper.GetDescription(ProtectionEnums.ScanState.InfectionFound));
            Assert.Equal("IDS_POOR", EnumHelper.GetDescription((ProtectionEnums.RiskLevel)75));
        }

        [Fact]
        public void TimePickerTextReadsBackToTheSameTime()
        {
            DateTime time = new DateTime(2024, 3, 5, 13, 7, 9);
            Assert.Equal(time, BinarySerializer.StringToDateTime(BinarySerializer.DateTimeToString(time)));
            // The picker's default text is DateTime.Now.ToString().
            DateTime now = DateTime.Now;
            Assert.Equal(now.ToString(), BinarySerializer.DateTimeToString(BinarySerializer.StringToDateTime(now.ToString())));
        }
    }
}
