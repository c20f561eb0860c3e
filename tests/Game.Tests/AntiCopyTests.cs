/*
 * Tests a site lock. Loading a scene must fill a browser check script with the legal and redirect
 * addresses and pass it to ExternalEval. A private static helper, reached through reflection,
 * decides which page addresses are illegal.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AntiCopyTests
	{
		[Fact]
		public void ThisProgramsAddressIsNotLegalAndTheFilledScriptGoesToTheBrowser()
		{
			// Emptying the static script first means the asserts below only see what this scene
			// load writes.
			AntiCopy.jsCheck = string.Empty;
			var log = Scene.Load("fightTest2");
			Engine.RunFrame();
			AntiCopy lockScript = Scene.Find<AntiCopy>();
			Assert.False(string.IsNullOrEmpty(lockScript.legalURL));
			Assert.Contains("'" + lockScript.legalURL + "'", AntiCopy.jsCheck);
			Assert.Contains("'" + lockScript.redirectURL + "'", AntiCopy.jsCheck);
			Assert.DoesNotContain("@*@", AntiCopy.jsCheck);

			AntiCopy.doCheck();
			Assert.Contains("ExternalEval: a script of " + AntiCopy.jsCheck.Length + " characters", log.ToString());
		}

		[Fact]
		public void AHostIsLegalOnlyWhenItEndsWithTheLegalName()
		{
			MethodInfo illegal = typeof(AntiCopy).GetMethod("illegalURL", BindingFlags.NonPublic | BindingFlags.Static);
			AntiCopy.legalURL_static = "example.com";
			Assert.False((bool)illegal.Invoke(null, new object[] { "http://games.example.com/play/index.html" }));
			// The legal name is only a leading label of this host, so the host does not end with
			// it and is illegal.
			Assert.True((bool)illegal.Invoke(null, new object[] { "http://example.com.copies.net/index.html" }));
			Assert.True((bool)illegal.Invoke(null, new object[] { Application.absoluteURL }));
			Assert.True((bool)illegal.Invoke(null, new object[] { "not a url" }));
		}
	}
}
