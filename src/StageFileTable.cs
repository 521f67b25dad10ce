/*
 * Keeps the ordered list of scene names that stage indices map to. GetSceneFile turns an index
 * into a name by wrapping it modulo the list length, and stageNum reports that length. ErrorCheck
 * logs an error for every pair of positions that hold the same name. Position in the list is what
 * ties a stage index to its scene, so inserting or reordering entries changes which scene each
 * existing index loads.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StageFileTable {
	/// <summary>ステージのシーン</summary>
	private static readonly List<string> Scene = new List<string>(){
		"Stage__A", "Stage__B", "Stage__C", "Stage_AN",
		"Stage_BU", "Stage__Y", "Stage_CW", "Stage__W",
		"Stage_AS", "Stage__E", "Stage_BD", "Stage__U",
		"Stage__G", "Stage__K", "Stage_AD", "Stage__S",
		"Stage__J", "Stage__D", "Stage_AB", "Stage_AX",
		"Stage_BG", "Stage_AY", "Stage_BA", "Stage_BN",
		"Stage__Z", "Stage_AV", "Stage_AO", "Stage__F",
		"Stage_AQ", "Stage_BK", "Stage_BO", "Stage__I",
		"Stage_BB", "Stage_AL", "Stage_BJ", "Stage_AH",
		"Stage_BF", "Stage_BV", "Stage__L", "Stage_BC",
		"Stage_BS", "Stage_CX", "Stage_AM", "Stage_CK",
		"Stage_CC", "Stage_CS", "Stage_AR", "Stage__V",
		"Stage__M", "Stage_BW", "Stage_BZ", "Stage_BL",
		"Stage_AP", "Stage_AC", "Stage__T", "Stage_CR",
		"Stage_CY", "Stage_AA", "Stage_BE", "Stage_AI",
		"Stage_CA", "Stage_CJ", "Stage_AJ", "Stage_BX",
		"Stage_CE", "Stage__P", "Stage_AZ", "Stage_CL",
		"Stage_AU", "Stage_BM", "Stage_CH", "Stage__O",
		"Stage_CT", "Stage_AE", "Stage_BR", "Stage_BQ",
		"Stage_CB", "Stage__R", "Stage_CU", "Stage_CF",
		"Stage_CD", "Stage_CG", "Stage_AF", "Stage_BH",
		"Stage_BY", "Stage_CQ", "Stage_BT", "Stage_CM",
		"Stage__Q", "Stage_CI", "Stage_CP", "Stage__X",
		"Stage__H", "Stage_CO", "Stage_AG", "Stage_CN",
		"Stage_CV", "Stage_BI", "Stage_AK", "Stage_CZ",
		"Stage_2A", "Stage_2C", "Stage_2D", "Stage_2I",
		"Stage_2F", "Stage_2B", "Stage_2G", "Stage_2K",
		"Stage_2T", "Stage_2O", "Stage_2Q", "Stage_2E",
		"Stage_2M", "Stage_2N", "Stage_2J", "Stage_2H",
		"Stage_2L", "Stage_2P", "Stage_2R", "Stage_2S"
	};



	/// <summary>
	/// ステージファイルのパスが重複していないか調べる
	/// </summary>
	public static void ErrorCheck() {
		string fileName;
		for(int i = 0; i < Scene.Count; i++) {
			fileName = Scene[i];

			UnityEngine.SceneManagement.Scene scn = UnityEngine.SceneManagement.SceneManager.GetSceneByName( fileName );

			// Starting j at i + 1 compares each pair once, so a name at positions 0, 5 and 9 logs
			// three lines: 0-5, 0-9 and 5-9.
			for(int j = i + 1; j < Scene.Count; j++) {
				if(fileName == Scene[j])
					Debug.LogError( string.Format( "{0}:{1} == {2}:{3}", i, fileName, j, fileName ) );
			}
		}
	}

	/// <summary>ステージ数</summary>
	public static int stageNum {
		// Duplicates are counted too; the list holds 120 entries.
		get { return Scene.Count; }
	}

	/// <summary>
	/// ステージファイル名を取得する
	/// </summary>
	/// <param name="stageIdx">ステージ番号. 存在しない番号を入れた場合, 先頭にループする.</param>
	public static string GetSceneFile(int stageIdx) {
		// With 120 entries, index 121 gives 1 and index 240 gives 0. C# % keeps the sign, so a
		// negative index stays negative and the indexer throws; callers must pass zero or more.
		stageIdx = stageIdx % Scene.Count;

		return Scene[stageIdx];
	}


}
