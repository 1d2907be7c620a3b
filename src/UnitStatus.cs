/*
 * Holds the text shown for one unit (name, status countdown, HP and TP) and its active buffs. The
 * buffs are filtered through a buff-kind toggle dictionary that BattleStatusBase shares among all
 * units.
 */
using PrincessStudioDefinition.Models.Battle;
using static PrincessStudioDefinition.Models.Battle.UnitCtrl;
using static System.Net.Mime.MediaTypeNames;
using System.Collections.Generic;
using System.Linq;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition
{
	public class UnitStatus
	{
		public class Label { public string Text { get; set; } }
		public Label Name { get; set; } = new();
		public Label Status { get; set; } = new();
		public Label Hp { get; set; } = new();
		public Label Tp { get; set; } = new();
		public Dictionary<BuffParamKind, bool> EnabledBuffs { get; set; } = new();

		private List<BuffData> BuffList { get; set; } = new();
		/// <summary>
		/// Gives the buffs whose kind is toggled on. Every buff's kind must be a key of
		/// EnabledBuffs, and an empty EnabledBuffs gives an empty list.
		/// </summary>
		public List<BuffData> BuffListFiltered
		{
			get
			{
				var result = new List<BuffData>();
				foreach (var X in EnabledBuffs)
				{
					result = BuffList.Where(x => EnabledBuffs[x.Kind]).ToList();
				}
				return result;
			}
		}
		private string Msg { get; set; }
		private int Endat { get; set; }
		private int Maxhp { get; set; }

		public UnitStatus(Dictionary<BuffParamKind, bool> enabledBuffs)
		{
			EnabledBuffs = enabledBuffs;
		}

		public void SetStatus(int endat, string msg)
		{
			Endat = endat;
			Msg = msg;
		}
		public void Update(int logicalFrameCount)
		{
			foreach (var x in BuffList)
			{
				x.Nowis = logicalFrameCount;
			}
			// Shows the frames left before Endat, so Endat 300 at frame 120 gives "[180]" before
			// the message.
			Status.Text = $"[{Endat - logicalFrameCount}]{Msg}";
		}
		public UnitStatus SetUnitId(int unit)
		{
			Name.Text = Utils.CacheSearchName(unit);
			Status.Text = "";
			return this;
		}
		public void AddBuff(BuffData data)
		{
			BuffList.Add(data);
		}
		public void RemoveBuff(long hashcode)
		{
			// Removes only the first match. The break matters because continuing the foreach after
			// changing the list would throw.
			foreach (var buff in BuffList)
			{
				if (buff.Hashcode == hashcode)
				{
					BuffList.Remove(buff);
					break;
				}
			}
		}
		public void UpdateTp(double f)
		{
			Tp.Text = $"{f:F3}";
		}
		public void UpdateHp(int hp)
		{
			// The first HP reading becomes the maximum, so readings of 5000 then 2500 show
			// "2500/5000(0.500)". A first reading of 0 leaves the maximum unset until a nonzero
			// reading arrives.
			if (Maxhp == 0) Maxhp = hp;
			Hp.Text = $"{hp}/{Maxhp}({hp * 1f / Maxhp:F3})";
		}
	}
}
