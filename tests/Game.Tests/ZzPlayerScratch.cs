using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
public class ZzPlayerScratch {
  readonly ITestOutputHelper o; public ZzPlayerScratch(ITestOutputHelper o){this.o=o;}
  void Log(string tag) {
    var p = PlayerMovement.Instance;
    o.WriteLine(tag + " t=" + Time.time.ToString("F1") + " pos " + p.transform.position.ToString("F2") + " vel " + p.rigidbody.velocity.ToString("F2") + " kin " + p.rigidbody.isKinematic + " gr " + p.grounded + " inW " + p.inWater + " float " + p.isFloating + " busy " + p.IsBusy.Value + " cam " + Camera.main.transform.position.ToString("F2") + " fwd " + Camera.main.transform.forward.ToString("F2") + " hit " + (PlayerCrafting.Instance.HitObject ? PlayerCrafting.Instance.HitObject.name : "-") + " wh " + Ocean.Instance.WaterHeight.ToString("F2"));
  }
  [Theory]
  [InlineData(1234)] [InlineData(7)] [InlineData(42)]
  public void Seeds(int seed){
    TestGame.Island(seed);
    Log("arrived " + seed);
    TestGame.Run(2f); Log("2s");
    var ray = new Ray(PlayerMovement.Instance.transform.position + Vector3.up * 50, Vector3.down);
    RaycastHit h; if (Physics.Raycast(ray, out h, 500f, 1 << Layers.TERRAIN)) o.WriteLine("terrain at " + h.point.ToString("F2"));
  }
}
}
