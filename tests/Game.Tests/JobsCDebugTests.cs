using System;
using System.IO;
using System.Linq;
using Lorneren;
using UnityEngine;
using Xunit;

[Collection("game")]
public class JobsCDebugTests
{
    public JobsCDebugTests(GameSession game) { game.EnterGame(); }

    [Fact]
    public void Dump()
    {
        var w = new StringWriter();
        EngineHost.RunFor(5);
        foreach (var bu in BattleStage.Instance.playerUnits.Values)
            w.WriteLine("bu " + bu.name + " unit " + (bu.unit ? bu.unit.Data.id : -1) + " hp " + bu.battleUnitData.CurrentHP + "/" + bu.battleUnitData.HP + " unable " + bu.isUnableAction + " active " + bu.gameObject.activeInHierarchy);
        w.WriteLine("potion " + (UI_Singleton<QuickSlotUI>.Instance.currentUsePotion ? UI_Singleton<QuickSlotUI>.Instance.currentUsePotion.id : -1) + " slot0 " + (DDUser.Instance.GetQuickSlotData(0).Item ? DDUser.Instance.GetQuickSlotData(0).Item.count : -1));
        Unit u = DDUser.Instance.DispositionDragons.Values.First();
        u.CurrentHP = u.HP * 0.4f;
        w.WriteLine("set " + u.CurrentHP + "/" + u.HP + " status " + BattleStage.Instance.currentStatus);
        for (int i = 0; i < 10; i++)
        {
            EngineHost.RunFor(1);
            var bu = BattleStage.Instance.playerUnits.Values.FirstOrDefault(b => b.unit == u);
            w.WriteLine("t" + i + " hp " + u.CurrentHP + " bu " + (bu ? bu.battleUnitData.HPPercent.ToString() : "none") + " slot0 " + (DDUser.Instance.GetQuickSlotData(0).Item ? DDUser.Instance.GetQuickSlotData(0).Item.count : -1) + " errors " + string.Join("|", EngineHost.Errors.Take(3)));
        }
        File.WriteAllText("/tmp/jobsc-debug.txt", w.ToString());
    }
}
