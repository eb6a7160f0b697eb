/*
 * Models the character lineup returned with a puzzle score update. The front, top and bottom slots
 * share the Front shape and the support slot uses Support, which carries the same fields.
 * Intimidation pairs two IntimidationData sets, each holding one value per lineup position.
 * PuzzleUserCharacter.Dump walks the slots in front, top, bottom, support order and hands each to
 * its own Dump.
 */
using UnityEngine;
using ApiData;
using MiniJSON;

namespace ApiData
{
	/// <summary>
	/// パズルスコア更新のレスポンスデータ
	/// </summary>
	public class PuzzleUserCharacter: Cloneable
	{
		/// <summary>フロントキャラ</summary>
		public Front front {
			get;
			set;
		}

		/// <summary>トップキャラ</summary>
		public Front top {
			get;
			set;
		}

		/// <summary>ボトムキャラ</summary>
		public Front bottom {
			get;
			set;
		}

		/// <summary>サポートキャラ</summary>
		public Support support {
			get;
			set;
		}

		public void Dump(){
			// front is used without a null check, so Dump requires front to be set; top, bottom
			// and support are each skipped when null.
			this.front.Dump();
			if(this.top != null){
				this.top.Dump();
			}
			if(this.bottom != null){
				this.bottom.Dump();
			}
			if(this.support != null){
				this.support.Dump();
			}
		}

	}

	/// <summary>
	/// フロントキャラのデータ
	/// </summary>
	public class Front
	{
		/// <summary>キャラクタ ID</summary>
		public int id {
			get;
			set;
		}

		/// <summary>スキルの Lv</summary>
		public int skill_lv {
			get;
			set;
		}

		/// <summary>スキルの経験値</summary>
		public int skill_exp {
			get;
			set;
		}

		/// <summary>キャラの Lv</summary>
		public int chara_lv {
			get;
			set;
		}

		/// <summary>キャラの経験値</summary>
		public int chara_exp {
			get;
			set;
		}

		public int exp {
			get;
			set;
		}

		public int lv {
			get;
			set;
		}

		public int lvUp {
			get;
			set;
		}

		public int override_skill_id {
			get;
			set;
		}

		public void Dump(){
			Debug.Log (
				this.id
				+ " : " + this.skill_lv
				+ " : " + this.skill_exp
				+ " : " + this.chara_lv
				+ " : " + this.chara_exp
				+ ":" + this.exp
				+ " : " + this.lv
				+ " : " + this.lvUp
				+ " : " + this.override_skill_id
			);
		}
	}

	/// <summary>
	/// サポートキャラのデータ
	/// </summary>
	public class Support
	{
		/// <summary>キャラクタ ID</summary>
		public int id {
			get;
			set;
		}

		/// <summary>スキルの Lv</summary>
		public int skill_lv {
			get;
			set;
		}

		/// <summary>スキルの経験値</summary>
		public int skill_exp {
			get;
			set;
		}

		/// <summary>キャラの Lv</summary>
		public int chara_lv {
			get;
			set;
		}

		/// <summary>キャラの経験値</summary>
		public int chara_exp {
			get;
			set;
		}

		public int exp {
			get;
			set;
		}

		public int lv {
			get;
			set;
		}

		public int lvUp {
			get;
			set;
		}

		public int override_skill_id {
			get;
			set;
		}

		public void Dump(){
			Debug.Log (
				this.id
				+ " : " + this.skill_lv
				+ " : " + this.skill_exp
				+ " : " + this.chara_lv
				+ " : " + this.chara_exp
				+ this.exp
				+ " : " + this.lv
				+ " : " + this.lvUp
				+ " : " + this.override_skill_id
			);
		}
	}

	/// <summary>
	/// 威圧データ
	/// </summary>
	public class Intimidation
	{
		/// <summary>
		/// charge_up and time_loss each carry one IntimidationData, giving separate front, bottom
		/// and top values for the two effects.
		/// </summary>
		public IntimidationData charge_up {
			get;
			set;
		}

		public IntimidationData time_loss {
			get;
			set;
		}
	}

	/// <summary>
	/// 各キャラの威圧値
	/// </summary>
	public class IntimidationData
	{
		/// <summary>
		/// One int per lineup position; the support slot has no entry here.
		/// </summary>
		public int front {
			get;
			set;
		}

		public int bottom {
			get;
			set;
		}

		public int top {
			get;
			set;
		}
	}
}
