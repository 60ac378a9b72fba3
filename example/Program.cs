/*
 * Keeps a CSV list of paths and extensions: loads or creates the table, appends each argument,
 * saves it back and prints every row.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace SimpleCMS
{
	class Program
	{
		static void Main(string[] args)
		{
			UtilityClass util = new UtilityClass();
			DataTable dt = new DataTable();

			//データファイルがあれば読み込み、なければ列を作る
			if (File.Exists(util.FILE_NAME_CONTENTS_DATA))
			{
				//読み込めなければ、残りの行を消さないよう保存せずに終わる
				if (!util.ReadCSV(dt, true, util.FILE_NAME_CONTENTS_DATA, ",", true))
				{
					return;
				}
			}
			else
			{
				dt.Columns.Add(util.COL_PATH);
				dt.Columns.Add(util.COL_EXT);
			}

			//引数ごとにパスと拡張子を1行追加
			foreach (string path in args)
			{
				// Path.GetExtension keeps the leading dot, so "docs/a.txt" stores ".txt"; a path
				// without an extension stores an empty string.
				dt.Rows.Add(path, Path.GetExtension(path));
			}

			//同じファイルに保存
			util.SaveToCSV(dt, util.FILE_NAME_CONTENTS_DATA, true, ",", "\"", "\"\"", Encoding.Default);

			//各行のパスと拡張子を表示
			foreach (DataRow row in dt.Rows)
			{
				Console.WriteLine(row[util.COL_PATH] + "\t" + row[util.COL_EXT]);
			}
		}
	}
}
