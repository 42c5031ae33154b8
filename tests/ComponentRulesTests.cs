/*
 * Checks helper functions of the component library that need neither the site nor the database:
 * encryption round trips, conversion between decimal hours and h:mm, the colon in HHmm times,
 * 12-hour formatting, and base 25 conversion.
 */
using System.Globalization;
using System.Threading;
using Privotia.TrackIT;
using Privotia.TrackIT.TrackITComponent;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// The component's rules that need no database.
	public class ComponentRulesTests
	{
		[Fact]
		public void DecryptGivesBackWhatEncryptMade()
		{
			Assert.Equal("password123", Encryption.Decrypt(Encryption.Encrypt("password123")));
			Assert.Equal("bcdefb", Encryption.Encrypt("aaaaaa"));
		}

		[Fact]
		public void DecToTimeTurnsHoursIntoHoursAndMinutesAndBack()
		{
			Assert.Equal("1:30", CommonFunction.DecToTime("1.5", true));
			Assert.Equal("2:00", CommonFunction.DecToTime("2", true));
			Assert.Equal("1.50", CommonFunction.DecToTime("1:30", false));
			Assert.Equal("2.00", CommonFunction.DecToTime("2", false));
		}

		[Fact]
		public void InsertColonRemovesAndInsertsTheColon()
		{
			Assert.Equal("0830", CommonFunction.InsertColon("8:30", false));
			Assert.Equal("08:30", CommonFunction.InsertColon("0830", true));
		}

		[Fact]
		public void ChangeTimeFormatTakesHHmmOnly()
		{
			// ChangeTimeFormat's output depends on the thread culture, so the culture is fixed to
			// US English first.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			Assert.Equal("8:30 AM", CommonFunction.ChangeTimeFormat("08:30"));
			// A time with a separator other than a colon gives an empty string.
			Assert.Equal("", CommonFunction.ChangeTimeFormat("8.30"));
		}

		[Fact]
		public void Base25RoundTrip()
		{
			Assert.Equal("ACAP", CRegisterApp.IntToBase25(0x20F));
			Assert.Equal(2026, CRegisterApp.Base25ToInt(CRegisterApp.IntToBase25(2026)));
		}
	}
}
