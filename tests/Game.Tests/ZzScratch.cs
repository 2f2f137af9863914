using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
public class ZzScratch {
  readonly ITestOutputHelper o; public ZzScratch(ITestOutputHelper o){this.o=o;}
  void Log(string tag) {
    var p = GameObject.FindGameObjectWithTag("Player");
    var tut = PrivateJetTutorial.Instance;
    o.WriteLine(tag + " t=" + Time.time.ToString("F1") + " pos " + p.transform.position.ToString("F2") + " busy " + PlayerMovement.Instance.IsBusy.Value + " cam " + Camera.main.transform.position.ToString("F2") + " fwd " + Camera.main.transform.forward.ToString("F2") + " note " + Menu.Text("UI Root/Notification/Background/Label") + " hit " + (PlayerCrafting.Instance.HitObject ? PlayerCrafting.Instance.HitObject.name : "-"));
  }
  [Fact] public void A(){
    Menu.Start();
    TestGame.Run(1f);
    TestGame.Click(Menu.Controls + "Start");
    TestGame.Click(Menu.SeedDialog + "/OK");
    TestGame.Run(3.5f);
    for (int i = 0; i < 12; i++) { TestGame.Run(1f); Log("wait"); }
    EngineHost.Hold(KeyCode.W);
    for (int i = 0; i < 20; i++) { TestGame.Run(0.5f); Log("W"); if (GameObject.FindGameObjectWithTag("Player").transform.position.z > 1.9f) break; }
    EngineHost.Release(KeyCode.W);
    TestGame.Run(3f); Log("at spot");
    EngineHost.Hold(KeyCode.Mouse0); TestGame.Run(0.5f); EngineHost.Release(KeyCode.Mouse0); TestGame.Frame();
    Log("held");
    var menu = Object.FindObjectOfType<ConstructionPopupMenu>();
    o.WriteLine("menu " + (menu != null));
    foreach (var opt in Object.FindObjectsOfType<ConstructionPopupOption>()) { var t = opt.transform; string path = t.name; while (t.parent != null) { t = t.parent; path = t.name + "/" + path; } o.WriteLine("option " + path + " " + opt.ConstructionCombination.Name); }
    var first = Object.FindObjectsOfType<ConstructionPopupOption>().FirstOrDefault();
    if (first != null) { UICamera.Click(first.gameObject); TestGame.Frame(); }
    for (int i = 0; i < 5; i++) { TestGame.Run(1f); Log("crafted"); }
    var cocktail = Object.FindObjectOfType<InteractiveObject_COCKTAIL>();
    o.WriteLine("cocktail " + (cocktail ? cocktail.transform.position.ToString("F2") + " col " + cocktail.GetComponent<Collider>() + " layer " + cocktail.gameObject.layer : "none"));
    var slots = PlayerInventory.Instance.InventorySlots;
    for (int i = 0; i < slots.Count; i++) if (slots[i].InteractiveObjects.Count > 0) { var t = slots[i].transform; string path = t.name; while (t.parent != null) { t = t.parent; path = t.name + "/" + path; } o.WriteLine("slot " + i + " " + path + " " + slots[i].InteractiveObjects[0].name); }
    Menu.Key(KeyCode.Tab);
    o.WriteLine("inv open " + PlayerInventory.Instance.IsOpen);
    var lighterSlot = slots.First(sl => sl.InteractiveObjects.Count > 0);
    UICamera.Click(lighterSlot.gameObject); TestGame.Frame();
    o.WriteLine("holding " + (PlayerInventory.Instance.HoldingObject ? PlayerInventory.Instance.HoldingObject.name : "-") + " open " + PlayerInventory.Instance.IsOpen);
    for (int i = 0; i < 3; i++) { TestGame.Run(1f); Log("holding"); }
    for (int i = 0; i < 40 && !(PlayerCrafting.Instance.HitObject is InteractiveObject_COCKTAIL); i++) { EngineHost.MoveMouse(0f, -1f); TestGame.Run(0.5f); Log("look " + i); }
    EngineHost.Hold(KeyCode.Mouse0); TestGame.Run(0.5f); EngineHost.Release(KeyCode.Mouse0); TestGame.Frame();
    o.WriteLine("drinkLit now " + PrivateJetTutorial.Instance.drinkLit);
    for (int i = 0; i < 3; i++) { TestGame.Run(1f); Log("lit"); }
    o.WriteLine("drinkLit " + PrivateJetTutorial.Instance.drinkLit + " holding " + (PlayerInventory.Instance.HoldingObject ? PlayerInventory.Instance.HoldingObject.name : "-"));
    Menu.Key(KeyCode.E);
    TestGame.Run(1f); Log("picked");
    o.WriteLine("holding " + (PlayerInventory.Instance.HoldingObject ? PlayerInventory.Instance.HoldingObject.name : "-"));
    var slots2 = PlayerInventory.Instance.InventorySlots;
    for (int i = 0; i < slots2.Count; i++) if (slots2[i].InteractiveObjects.Count > 0) o.WriteLine("slot " + i + " " + slots2[i].InteractiveObjects[0].name);
    Menu.Key(KeyCode.Mouse0);
    for (int i = 0; i < 8; i++) { TestGame.Run(1f); Log("drunk"); }
    o.WriteLine("complete " + PrivateJetTutorial.Instance.craftTutorialComplete + " barrier " + GameObject.Find("Barrier"));
  }
}}
