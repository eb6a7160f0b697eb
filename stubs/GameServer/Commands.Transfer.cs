// Game server stand-in, account transfer: the transfer code (transfer_info), the transfer
// account that its user makes and changes (a mail address and a password of 6 to 12 characters; a
// mail address belongs to one user), and the move of an account to another device: transfer_do (by
// the transfer code) and transfer_do_ver2 (by the mail address and password) bind the account to the
// App-Id of the device that asks. Users are found by that App-Id on every request (Server.Execute), so
// from then on the new device acts as the user and the old one is refused as INVALID_UUID. Wrong
// credentials are refused with 27001, a move to the device that already holds the account with 27010
// (TransferDoResponseParam's "same phone"). Rule failures of the account edits come back as
// result false with a message (ApiData.TransferResult), as the client shows them.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		public const long TRANSFER_MISMATCH = 27001, TRANSFER_SAME_PHONE = 27010;
		const int TRANSFER_MIN_PASS = 6, TRANSFER_MAX_PASS = 12;

		sealed class TransferAccount
		{
			public string Account, Password;
		}

		/// <summary>Each user's transfer account (mail address and password).</summary>
		readonly Dictionary<UserState, TransferAccount> m_TransferAccounts = new Dictionary<UserState, TransferAccount>();

		object Cmd_transfer_info(Call c)
		{
			UserState u = c.User;
			return new Dictionary<string, object>
			{
				["user_id"] = u.UserId.ToString(), ["code"] = u.TransferCode, ["status"] = m_TransferAccounts.ContainsKey(u) ? "1" : "0",
				["limit_date"] = "", ["crypted_user_id"] = u.CryptedUserId,
			};
		}

		object Cmd_transfer_account_create(Call c)
		{
			UserState u = c.User;
			string account = c.Str("account"), password = c.Str("password");
			string refused = string.IsNullOrEmpty(account) ? "メールアドレスを入力してください"
				: PasswordRefused(password, c.Str("password_confirm")) ?? AccountRefused(u, account);
			if (refused != null) return TransferResult(refused);
			m_TransferAccounts[u] = new TransferAccount { Account = account, Password = password };
			return TransferResult(null);
		}

		object Cmd_transfer_account_edit(Call c)
		{
			UserState u = c.User;
			string account = c.Str("account");
			TransferAccount t = m_TransferAccounts.GetValueOrDefault(u);
			string refused = t == null || t.Account != c.Str("account_before") ? "登録済のメールアドレスと一致しません"
				: string.IsNullOrEmpty(account) ? "メールアドレスを入力してください" : AccountRefused(u, account);
			if (refused != null) return TransferResult(refused);
			t.Account = account;
			return TransferResult(null);
		}

		object Cmd_transfer_password_edit(Call c)
		{
			UserState u = c.User;
			string password = c.Str("password");
			TransferAccount t = m_TransferAccounts.GetValueOrDefault(u);
			string refused = t == null || t.Password != c.Str("password_before") ? "登録済のパスワードと一致しません"
				: PasswordRefused(password, c.Str("password_confirm"));
			if (refused != null) return TransferResult(refused);
			t.Password = password;
			return TransferResult(null);
		}

		object Cmd_transfer_do(Call c)
		{
			string code = c.Str("code");
			return MoveAccount(c, m_Users.Find(u => !string.IsNullOrEmpty(code) && u.TransferCode == code));
		}

		object Cmd_transfer_do_ver2(Call c)
		{
			string account = c.Str("account"), password = c.Str("password");
			var found = m_TransferAccounts.FirstOrDefault(t => t.Value.Account == account && t.Value.Password == password);
			return MoveAccount(c, found.Key);
		}

		/// <summary>Binds the account to the asking device's App-Id (ApiData.TransferDo).</summary>
		Dictionary<string, object> MoveAccount(Call c, UserState user)
		{
			if (c.AppId == null) throw new CommandError(BAD_PARAMETER, "App-Id がありません");
			if (user == null) throw new CommandError(TRANSFER_MISMATCH, "引き継ぎ情報が一致しません");
			if (user.Uuid == c.AppId) throw new CommandError(TRANSFER_SAME_PHONE, "現在利用中のユーザーです");
			foreach (UserState other in m_Users.Where(u => u.Uuid == c.AppId)) other.Uuid = null;
			user.Uuid = c.AppId;
			c.User = user;
			TransferAccount t = m_TransferAccounts.GetValueOrDefault(user);
			return new Dictionary<string, object>
			{
				["user_id"] = user.UserId.ToString(), ["crypted_user_id"] = user.CryptedUserId, ["miladex_user_id"] = user.MiladexUserId,
				["account_info"] = new Dictionary<string, object> { ["acount"] = t == null ? "" : t.Account, ["password"] = t == null ? "" : t.Password },
			};
		}

		static string PasswordRefused(string password, string confirm)
		{
			if (string.IsNullOrEmpty(password) || password.Length < TRANSFER_MIN_PASS || password.Length > TRANSFER_MAX_PASS) return "パスワードは6～12文字で設定してください";
			return password == confirm ? null : "パスワードが一致しません";
		}

		string AccountRefused(UserState u, string account)
		{
			return m_TransferAccounts.Any(t => t.Key != u && t.Value.Account == account) ? "このメールアドレスは使用されています" : null;
		}

		static Dictionary<string, object> TransferResult(string refused)
		{
			return new Dictionary<string, object> { ["result"] = refused == null, ["result_message"] = refused ?? "" };
		}
	}
}
