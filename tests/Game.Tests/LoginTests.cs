using UnityEngine;
using Xunit;

namespace GameTests
{
	public class LoginTests : GameTest
	{
		[Fact]
		public void EnteringTheGameOpensTheCity()
		{
			EnterCity();
			Assert.True(WaitFor("Daily"));
		}
	}
}
