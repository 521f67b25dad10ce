/*
 * Supplies the text the player sees for shared buttons, a review prompt, a purchase-restore prompt
 * with its results, and a new-content notice. The language is chosen from the device's system
 * language on every read. Each property switches on Application.systemLanguage and returns
 * Japanese, French or Spanish text for those languages. English and every other language fall to
 * the default, which shares the English branch. Versionup2_Explain returns a list whose length
 * depends on the language, so callers must handle more than one entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// そのうち言語対応するかもしれないのでこういうクラスに切り出しておく
/// </summary>
public static class TextData {
	// 共通
	public static string Common_OK {
		get {
			// The default shares the English case, so any unlisted language, e.g. German, gets the
			// English text. Each property below follows the same pattern.
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "OK";
				case SystemLanguage.Japanese:
					return "OK";
				case SystemLanguage.French:
					return "D'accord";
				case SystemLanguage.Spanish:
					return "Vale";
			}
		}
	}

	public static string Common_Yes {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "Yes";
				case SystemLanguage.Japanese:
					return "はい";
				case SystemLanguage.French:
					return "Oui";
				case SystemLanguage.Spanish:
					return "Sí";
			}
		}
	}

	public static string Common_No {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "No";
				case SystemLanguage.Japanese:
					return "いいえ";
				case SystemLanguage.French:
					return "Non";
				case SystemLanguage.Spanish:
					return "No";
			}
		}
	}

	// 購読をうながす
	public static string AskReview {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "If you liked HOLE., please rate this app!";
				case SystemLanguage.Japanese:
					return "もし【HOLE.】をいいなと感じたたら、ぜひレビューをお願いします！";
				case SystemLanguage.French:
					return "Si vous aimez HOLE., n'hésitez pas à laisser un avis\u00A0!";
				case SystemLanguage.Spanish:
					return "Si te gusta 'HOLE.', ¡envíanos tu valoración a la tienda de aplicaciones!";
			}
		}
	}

	public static string AskReview_Yes {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "Rate it, now!";
				case SystemLanguage.Japanese:
					return "レビューをする！";
				case SystemLanguage.French:
					return "Écrire un avis";
				case SystemLanguage.Spanish:
					return "Escribir valoración";
			}
		}
	}

	public static string AskReview_No {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "No thanks";
				case SystemLanguage.Japanese:
					return "しない";
				case SystemLanguage.French:
					return "Pas maintenant";
				case SystemLanguage.Spanish:
					return "No gracias";
			}
		}
	}

	// 復元をうながす
	public static string AskRestore {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "Would you like to recover purchased item \"Remove Ads\"?";
				case SystemLanguage.Japanese:
					return "過去にアプリ内で購入したアイテム「Remove Ads」を復元しますか？";
				case SystemLanguage.French:
					return "Voulez-vous restaurer l'objet «Remove Ads» que vous avez acheté dans l'application\u00A0?";
				case SystemLanguage.Spanish:
					return "¿Restaurar los elementos 「Remove Ads」 adquiridos en la aplicación?";
			}
		}
	}

	public static string AskRestore_Yes {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "Yes";
				case SystemLanguage.Japanese:
					return "復元する";
				case SystemLanguage.French:
					return "Oui";
				case SystemLanguage.Spanish:
					return "Sí";
			}
		}
	}

	public static string AskRestore_No {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "No";
				case SystemLanguage.Japanese:
					return "キャンセル";
				case SystemLanguage.French:
					return "Non";
				case SystemLanguage.Spanish:
					return "No";
			}
		}
	}

	public static string AskRestore_Success {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "Recovered";
				case SystemLanguage.Japanese:
					return "正常に復元しました";
				case SystemLanguage.French:
					return "Restauration réussie";
				case SystemLanguage.Spanish:
					return "Restaurado";
			}
		}
	}

	public static string AskRestore_Failure {
		get {
			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				default:
					return "Failed to Recover";
				case SystemLanguage.Japanese:
					return "復元に失敗しました";
				case SystemLanguage.French:
					return "Échec de la restauration";
				case SystemLanguage.Spanish:
					return "Error de restauración";
			}
		}
	}

	/// <summary>
	/// A new list is built on every read, so a caller that changes it does not affect later reads.
	/// </summary>
	public static List<string> Versionup2_Explain {
		get {
			List<string> ret = new List<string>();

			switch(Application.systemLanguage) {
				case SystemLanguage.English:
				// Unlike the other properties, French and Spanish get the English notice here.
				case SystemLanguage.French:
				case SystemLanguage.Spanish:
				default: {
						ret.Add("Thank you for playing :)\n- New 20 levels added!\n- New 8 characters added to shop!");
					}
					break;

				// Japanese gets two entries, the stage notice and the shop notice, while other
				// languages get one combined string.
				case SystemLanguage.Japanese: {
						ret.Add("新しく20ステージが追加されました！\n誰でも今すぐに遊ぶことができます。");
						ret.Add("ショップに8キャラクターが追加されました！");
					}
					break;
			}

			return ret;
		}
	}
}
