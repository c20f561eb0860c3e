using System.Linq;
using UnityEngine;
using Xunit;
namespace Game.Tests {
public class ZzScratch13 {
 [Fact] public void Try() {
  var log = Scene.Load("Intro", NetworkBase.ConnectionType.Server);
  Engine.RunFrame();
  var go = new GameObject("PlayerName");
  var e = go.AddComponent<GUIAElementInput>(); e.skin = Object.FindObjectsOfType(typeof(GUIAElement)).Cast<GUIAElement>().First().skin; e.text=""; e.position=new Vector3(10,400,0);
  NetworkMemory.input["PlayerName"] = "Ann";
  NetworkHost.PeerConnect();
  for (int i=0;i<5;i++) Engine.RunFrame();
  System.IO.File.WriteAllText("/tmp/scratch13.txt", log.ToString() + "\nbuffered=" + Network.buffered.Count + " " + string.Join(",", Network.buffered.Select(b=>b.name).Distinct()) + " mem=" + NetworkMemory.input["PlayerName"]);
 }}}
