// Game server stand-in, party and characters: the party save, the costume change of
// a character at its max level, the items held and the use of experience items. Characters are
// named by their master id, as the client sends them. Each reply entry has the shape its response
// class in src/ reads (ItemListResponseParam, UseExpItemResponseParam); the party save and the
// costume change have none (the client reads character_set / character_list from the same request).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>ItemTable type: character experience (1) or skill experience (2).</summary>
		const int ITEM_EXP = 1, ITEM_SKILL = 2;

		// chara_id_list: front, support, bottom, top (0 = empty). Each set id must be a held
		// character of the slot's type (support: SUPPORT, the others: FRONT), the front must be set
		// and no character may sit in two slots.
		object Cmd_character_set_update(Call c)
		{
			UserState u = c.User;
			object v;
			var ids = c.Params.TryGetValue("chara_id_list", out v) && v is List<object> list ? list.Select(i => Convert.ToInt32(i)).ToList() : null;
			if (ids == null || ids.Count != 4 || ids[0] <= 0) throw new CommandError(BAD_PARAMETER, "パーティーが正しくありません");
			for (int i = 0; i < ids.Count; i++)
			{
				if (ids[i] <= 0) continue;
				UserCharacterState ch = u.Characters.Find(x => x.MasterId == ids[i]);
				if (ch == null || ch.Type != (i == 1 ? SUPPORT : FRONT) || ids.IndexOf(ids[i]) != i) throw new CommandError(BAD_PARAMETER, "キャラクターを編成できません: " + ids[i]);
			}
			u.FrontCharaId = ids[0];
			u.SupportCharaId = Math.Max(ids[1], 0);
			u.BottomCharaId = Math.Max(ids[2], 0);
			u.TopCharaId = Math.Max(ids[3], 0);
			return new Dictionary<string, object>();
		}

		// Switches the look of a character at its max level between the normal and the evolved one.
		object Cmd_character_evolution_change(Call c)
		{
			UserState u = c.User;
			UserCharacterState ch = HeldCharacter(u, c.Int("chara_id"));
			if (ch.Level < Int(CharacterRow(ch.MasterId), "max_level")) throw new CommandError(BAD_PARAMETER, "最大レベルではありません");
			ch.Evolution = ch.Evolution == 1 ? 0 : 1;
			return new Dictionary<string, object>();
		}

		// ApiData.ItemList, one entry per item the user has had.
		object Cmd_item_list(Call c)
		{
			UserState u = c.User;
			string now = Now();
			return u.Items.OrderBy(i => i.Key).Select(i => (object)new Dictionary<string, object>
			{
				["user_id"] = u.UserId, ["item_id"] = i.Key, ["num"] = i.Value, ["insert_date"] = now, ["update_date"] = now,
			}).ToList();
		}

		// Spends num items and adds num times the item's effect_value_1 to the character's experience
		// (type 1) or skill experience (type 2), up to the experience of the max level; the level is
		// the highest row of ExpFrontTable / ExpSkillTable the experience reaches.
		// ApiData.ResultUseExpItem: lvup / skill_lvup are the levels gained, lvmax / skill_lvmax are 1
		// when this use reached the max level.
		object Cmd_use_exp_item(Call c)
		{
			UserState u = c.User;
			int itemId = c.Int("item_id"), num = c.Int("num");
			var item = Master("ItemTable").Find(r => Int(r, "id") == itemId && Int(r, "enabled") == 1);
			int held;
			if (item == null || num <= 0 || !u.Items.TryGetValue(itemId, out held) || held < num) throw new CommandError(BAD_PARAMETER, "アイテムが足りません");
			UserCharacterState ch = HeldCharacter(u, c.Int("chara_id"));
			int type = Int(item, "type"), gain = Int(item, "effect_value_1") * num;

			int preExp = ch.Exp, preLevel = ch.Level, preSkillExp = ch.SkillExp, preSkillLevel = ch.SkillLevel;
			int maxLevel;
			if (type == ITEM_EXP)
			{
				maxLevel = Int(CharacterRow(ch.MasterId), "max_level");
				if (ch.Level >= maxLevel) throw new CommandError(BAD_PARAMETER, "最大レベルです");
				ch.Exp = Math.Min(ch.Exp + gain, LevelExp("ExpFrontTable", maxLevel));
				ch.Level = Math.Min(maxLevel, LevelOf("ExpFrontTable", ch.Exp));
			}
			else if (type == ITEM_SKILL)
			{
				var skill = Master("SkillTable").Find(r => Int(r, "id") == Int(CharacterRow(ch.MasterId), "skill_id"));
				maxLevel = skill == null ? 1 : Int(skill, "max_level");
				if (ch.SkillLevel >= maxLevel) throw new CommandError(BAD_PARAMETER, "最大スキルレベルです");
				ch.SkillExp = Math.Min(ch.SkillExp + gain, LevelExp("ExpSkillTable", maxLevel));
				ch.SkillLevel = Math.Min(maxLevel, LevelOf("ExpSkillTable", ch.SkillExp));
			}
			else throw new CommandError(BAD_PARAMETER, "経験値アイテムではありません: " + itemId);
			u.Items[itemId] = held - num;

			// A use at the max level is refused above, so being at the max now means this use reached it.
			bool levelMax = type == ITEM_EXP && ch.Level >= maxLevel;
			bool skillMax = type == ITEM_SKILL && ch.SkillLevel >= maxLevel;
			return new Dictionary<string, object>
			{
				["chara_id"] = ch.MasterId, ["lv"] = ch.Level, ["exp"] = ch.Exp, ["pre_exp"] = preExp, ["lvup"] = ch.Level - preLevel,
				["lvmax"] = levelMax ? 1 : 0, ["evolution"] = ch.Evolution, ["skill_lv"] = ch.SkillLevel, ["skill_exp"] = ch.SkillExp,
				["skill_pre_exp"] = preSkillExp, ["skill_lvup"] = ch.SkillLevel - preSkillLevel, ["skill_lvmax"] = skillMax ? 1 : 0,
			};
		}

		UserCharacterState HeldCharacter(UserState u, int masterId)
		{
			UserCharacterState ch = u.Characters.Find(x => x.MasterId == masterId);
			if (ch == null) throw new CommandError(BAD_PARAMETER, "キャラクターを持っていません: " + masterId);
			return ch;
		}

		Dictionary<string, object> CharacterRow(int masterId)
		{
			return Master("CharacterTable").Find(r => Int(r, "id") == masterId);
		}

		/// <summary>The experience a level starts at in ExpFrontTable / ExpSkillTable.</summary>
		int LevelExp(string table, int level)
		{
			var row = Master(table).Find(r => Int(r, "lv") == level);
			if (row == null) throw new CommandError(BAD_PARAMETER, table + " にレベルがありません: " + level);
			return Int(row, "exp");
		}

		int LevelOf(string table, int exp)
		{
			return Master(table).Where(r => Int(r, "exp") <= exp).Max(r => Int(r, "lv"));
		}
	}
}
