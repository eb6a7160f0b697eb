// Game server stand-in, shop: the diamond list (the store's products), the coin and heart
// exchanges paid with diamonds (the free ones spent first; refused when the user has too few), the
// purchase of diamonds through the store and the purchase history. A purchase (payment_google) is
// credited only for a receipt that carries the store's signature (HMAC-SHA256 under the store key of
// the billing stand-in, stubs/Billing) and names a product on the list, and only once per order: an
// order already credited is refused with 50502, as the client's recovery expects. The lineup is the
// stand-in's own (below). Replies have the shapes that PaymentListDiamondResponseParam,
// PaymentListCoinResponseParam, PaymentListHeartResponseParam and PaymentHistoryResponseParam read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public sealed partial class Server
	{
		public const long PAYMENT_INVALID_RECEIPT = 50501, PAYMENT_SETTLED = 50502, PAYMENT_NOT_ENOUGH_DIAMOND = 50601;
		/// <summary>The store's signing key: the same as TecoBillingManager.STORE_KEY in stubs/Billing.</summary>
		const string STORE_KEY = "store-stand-in-signing-key";
		const int SHOP_KIND_COIN = 100, SHOP_KIND_HEART = 110;

		sealed class ShopItem
		{
			public int Id, Kind, Price, Value, SaleType;
			public string ProductId, Name, Info = "";
		}

		/// <summary>Store products: Price yen buy Value paid diamonds.</summary>
		static readonly ShopItem[] DiamondProducts =
		{
			new ShopItem { Id = 1, ProductId = "diamond_001", Name = "ダイヤ1個", Price = 120, Value = 1 },
			new ShopItem { Id = 2, ProductId = "diamond_006", Name = "ダイヤ6個", Price = 600, Value = 6 },
			new ShopItem { Id = 3, ProductId = "diamond_050", Name = "ダイヤ50個", Price = 4800, Value = 50, Info = "お得", SaleType = 1 },
		};

		/// <summary>Exchanges: Price diamonds give Value coins or (extra) hearts. payment_coin takes an id of either list.</summary>
		static readonly ShopItem[] Exchanges =
		{
			new ShopItem { Id = 101, Kind = SHOP_KIND_COIN, Name = "コイン1000枚", Price = 1, Value = 1000 },
			new ShopItem { Id = 102, Kind = SHOP_KIND_COIN, Name = "コイン12000枚", Price = 10, Value = 12000, Info = "お得", SaleType = 1 },
			new ShopItem { Id = 201, Kind = SHOP_KIND_HEART, Name = "ハート5個", Price = 1, Value = 5 },
		};

		/// <summary>Each user's diamond purchases, newest first (ApiData.PaymentHistory).</summary>
		readonly Dictionary<UserState, List<object>> m_PaymentHistory = new Dictionary<UserState, List<object>>();
		/// <summary>The store orders already credited.</summary>
		readonly HashSet<string> m_SettledOrders = new HashSet<string>();

		object Cmd_payment_list_diamond(Call c)
		{
			UserState u = c.User;
			return DiamondProducts.Select(p => (object)new Dictionary<string, object>
			{
				["id"] = p.Id, ["kind"] = 0, ["product_id"] = p.ProductId, ["name"] = p.Name, ["price"] = p.Price, ["coin"] = p.Value,
				["limit"] = 0, ["from_date"] = "", ["to_date"] = "", ["info"] = p.Info, ["is_limit_over"] = false, ["sale_type"] = p.SaleType,
			}).ToList();
		}

		object Cmd_payment_list_coin(Call c) { return ExchangeList(c.User, SHOP_KIND_COIN); }

		object Cmd_payment_list_heart(Call c) { return ExchangeList(c.User, SHOP_KIND_HEART); }

		static List<object> ExchangeList(UserState u, int kind)
		{
			return Exchanges.Where(e => e.Kind == kind).Select(e => (object)new Dictionary<string, object>
			{
				["id"] = e.Id, ["type"] = 0, ["name"] = e.Name, ["coin"] = e.Price, ["obj_kind"] = e.Kind, ["obj_id"] = 0,
				["obj_value"] = e.Value, ["limit"] = 0, ["from_date"] = "", ["to_date"] = "", ["info"] = e.Info,
				["is_limit_over"] = false, ["sale_type"] = e.SaleType,
			}).ToList();
		}

		/// <summary>An exchange by its id (the request's "receipt"); nothing in the reply is read.</summary>
		object Cmd_payment_coin(Call c)
		{
			UserState u = c.User;
			int id = c.Int("receipt");
			ShopItem e = Exchanges.FirstOrDefault(x => x.Id == id);
			if (e == null) throw new CommandError(BAD_PARAMETER, "交換できません: " + id);
			SpendDiamonds(u, e.Price, PAYMENT_NOT_ENOUGH_DIAMOND);
			if (e.Kind == SHOP_KIND_COIN) u.Coin += e.Value;
			else u.ExtHeart += e.Value;
			u.UpdateDate = DateTime.Now;
			return new Dictionary<string, object>();
		}

		/// <summary>Takes diamonds from the user, the free ones first, or refuses with the code when the user has too few.</summary>
		static void SpendDiamonds(UserState u, int price, long code)
		{
			if (u.FreeDiamond + u.Diamond < price) throw new CommandError(code, "ダイヤが足りません");
			int free = Math.Min(u.FreeDiamond, price);
			u.FreeDiamond -= free;
			u.Diamond -= price - free;
		}

		/// <summary>A store purchase: the receipt (the store's purchase data) and its signature; nothing in the reply is read.</summary>
		object Cmd_payment_google(Call c)
		{
			UserState u = c.User;
			string receipt = c.Str("receipt") ?? "", signature = c.Str("signature") ?? "";
			string signed;
			using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(STORE_KEY)))
				signed = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(receipt)));
			var data = Parse(receipt) as Dictionary<string, object>;
			if (signature != signed || data == null) throw new CommandError(PAYMENT_INVALID_RECEIPT, "レシートが正しくありません");
			ShopItem p = DiamondProducts.FirstOrDefault(x => x.ProductId == data.GetValueOrDefault("productId") as string);
			string order = data.GetValueOrDefault("orderId") as string;
			if (p == null || order == null) throw new CommandError(PAYMENT_INVALID_RECEIPT, "レシートが正しくありません");
			if (!m_SettledOrders.Add(order)) throw new CommandError(PAYMENT_SETTLED, "受取済のレシートです");

			u.Diamond += p.Value;
			u.UpdateDate = DateTime.Now;
			if (!m_PaymentHistory.ContainsKey(u)) m_PaymentHistory[u] = new List<object>();
			m_PaymentHistory[u].Insert(0, new Dictionary<string, object> { ["num"] = p.Value, ["insert_date"] = Now() });
			return new Dictionary<string, object>();
		}

		object Cmd_payment_history(Call c)
		{
			UserState u = c.User;
			return m_PaymentHistory.TryGetValue(u, out List<object> history) ? history : new List<object>();
		}
	}
}
