/*
 * Keeps the game from running on hosts other than the configured legal one. Start copies the
 * inspector URLs into statics and builds a page script with the legal host and redirect URL filled
 * in. doCheck tests Application.absoluteURL and runs that script only when the test fails. The
 * script repeats the test on the page's own host, then offers a redirect or reloads the page.
 */
using System;

using UnityEngine;

public class AntiCopy : MonoBehaviour {
	public string	legalURL;
	public string	redirectURL;

	public static AntiCopy	c;
	public static string	redirectURL_static;
	public static string	legalURL_static;
	
	public static string jsCheck = string.Empty;
	
	void Start() {
		c = this;
		if(jsCheck == string.Empty) {
			prepareCheckString();
			
			redirectURL_static = redirectURL;
			legalURL_static = legalURL;
		}
	}
	
	/// <summary>
	/// A URL is legal only when the first occurrence of the legal host runs to the end of the host:
	/// legal "site" passes "mysite" and fails "site.other". A URL that Uri cannot parse counts as
	/// illegal.
	/// </summary>
	static bool illegalURL(string URL) {
		try {
			Uri uri = new Uri(URL);
			string host = uri.Host.ToString();
			
			int idx = host.IndexOf(legalURL_static);
			if(idx == -1)
				return true;
			
			if(host.Substring(idx) != legalURL_static)
				return true;
			
			return false;
		}
		catch(Exception) {
		}
		
		return true;
	}
	
	public void prepareCheckString() {
		string s = @"
			var illegal = false;
			var host = document.location.hostname;
			var idx =  host.indexOf('@*@1');
			if(idx==-1) illegal = true;
			if(host.substr(idx) != '@*@1') {
				illegal = true;
			}
			
			// say to the program
			if (illegal) {
				if (confirm('This is an illegal copy. Do you want to play the original ?')) {
					window.top.location.href = '@*@2';
				}
				else {		
					window.location.reload();
				}
			}
		";
		
		s = s.Replace("@*@1", legalURL);
		s = s.Replace("@*@2", redirectURL);
		
		jsCheck = s;
	}
	
	public static void doCheck() {
		if(jsCheck == string.Empty || jsCheck == null)
			return;
		
		string URL = Application.absoluteURL;
		if(!illegalURL(URL))
			return ;
		
		Application.ExternalEval(jsCheck);
	}
	
	public void gameCopiedCS(string s) {
		Confirm.showStatic("This is an illegal copy.\nWould you like to play the orignal ?",
			delegate () {
				Application.ExternalEval ("document.location.href = '" + redirectURL_static + "'");
			},
			delegate () {
				Application.LoadLevel ("intro");
			}
		);
	}
}
