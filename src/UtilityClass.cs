/*
 * Converts between a DataTable and a delimited text file, in both directions. SaveToCSV writes an
 * optional header line and then one line per row, wrapping each value in the quote string after
 * escaping it. ReadCSV parses the file with TextFieldParser. The first line sets the column count,
 * either as column names or as the first data row, and every later line fills that many columns.
 * Read failures are shown in an error dialog and reported as false.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace SimpleCMS
{
	class UtilityClass
	{
		/// <summary>
		/// Relative file names resolve against the process's current directory.
		/// </summary>
		public readonly string FILE_NAME_FOLDERS = "scms_folder_data.csv";
		public readonly string FILE_NAME_CONTENTS_DATA = "scms_contents_data.csv";

		public readonly string COL_PATH = "ColPath";
		public readonly string COL_EXT = "ColExt";

		//CSVに保存
		//引数…データテーブル,ファイル名,ヘッダ有無,列区切り文字,括り文字
		public void SaveToCSV(DataTable dt, string fileName, 
							  bool hasHeader, string separator, string quote, string replace, 
							  Encoding ed)
		{
			//レコード件数
			int num_rec = dt.Rows.Count;
			//フィールド数
			int num_fld = dt.Columns.Count;

			//一時的に使う変数
			string strBuf;

			//ファイル書込みストリーム
			StreamWriter sw = new StreamWriter(fileName, false, ed);

			//CSVにフィールド名を埋める
			if (hasHeader)
			{
				for (int i = 0; i < num_fld; i++)
				{
					//括り文字がある場合、括り文字を置換してエスケープ
					if(quote != "")
					{
						// With quote "\"" and replace "\"\"", a name a"b becomes a""b and is
						// written as "a""b".
						strBuf = dt.Columns[i].ColumnName.Replace(quote, replace);
					}
					else
					{
						strBuf = dt.Columns[i].ColumnName;
					}
					
					//最後の列でなければ
					if (i != num_fld - 1)
					{
						// A separator goes after every field but the last, and the last one ends
						// the line, so a table with no columns writes nothing.
						sw.Write(quote + strBuf + quote + separator);
					}
					else
					{

						sw.WriteLine(quote + strBuf + quote);
					}
				}
			}

			//CSVにレコードを埋める
			for (int i = 0; i < num_rec; i++)
			{
				//データテーブルの各列
				for (int j = 0; j < num_fld; j++)
				{
					//括り文字がある場合、括り文字を置換してエスケープ
					if (quote != "")
					{
						// A DBNull value becomes empty text through ToString.
						strBuf = dt.Rows[i][j].ToString().Replace(quote, replace);
					}
					else
					{
						strBuf = dt.Rows[i][j].ToString();
					}

					//最後の列でなければ
					if (j != num_fld - 1)
					{
						sw.Write(quote + strBuf + quote + separator);
					}
					else
					{
						sw.WriteLine(quote + strBuf + quote);
					}
				}
			}
			
			//書き込みストリームを閉じる
			sw.Close();
		}

		//CSVを読み込み
		//戻り値…最後まで読めたらtrue、エラーならfalse
		public bool ReadCSV(DataTable dt, bool hasHeader, string fileName, string separator, bool quote)
		{
			
			TextFieldParser csv = new TextFieldParser(fileName, Encoding.Default);
			csv.TextFieldType = FieldType.Delimited; //区切り文字ありのCSV
			csv.SetDelimiters(new string[] { separator }); //区切り文字は separator
			// When true, the parser strips enclosing quotes and turns doubled quotes back into
			// one, which reverses SaveToCSV when replace is a doubled quote.
			csv.HasFieldsEnclosedInQuotes = quote;	//クォート有無

			// An empty file adds nothing to dt and still returns true.
			try
			{
				//第1行目を取得（ フィールド名になるはず）
				if (csv.EndOfData == false)
				{
					string[] fields = csv.ReadFields();

					//ファイルから取得したフィールド数を取得
					int fieldCount = fields.Length;

					//フィールド行が有る場合、列名を埋めていく
					if (hasHeader)
					{
						for (int i = 0; i < fieldCount; i++)
						{
							// Columns are appended to any already in dt. A repeated header name
							// makes Add throw, which the catch below turns into false.
							dt.Columns.Add(new DataColumn(fields[i]));
						}
					}
					else//フィールド行ない場合、空白の列名を埋めていき、１行目はデータとして読み込む
					{
						//空白の列名を埋めていく
						for (int i = 0; i < fieldCount; i++)
						{
							// Unnamed columns receive default names such as Column1 and Column2
							// from the collection.
							dt.Columns.Add(new DataColumn());
						}

						//新しく行を初期化
						DataRow NewRow = dt.NewRow();
						for (int i = 0; i < fieldCount; i++)
						{
							//全列を回して値をNewRowに突っ込んでく
							NewRow[i] = fields[i];
						}
						//初期化した１行をテーブルに突っ込む
						dt.Rows.Add(NewRow);
					}
				}

				//それ以降はレコードとして放り込む
				while (csv.EndOfData == false)
				{
					// Fields beyond the column count are ignored.
					string[] fields = csv.ReadFields();
					DataRow NewRow = dt.NewRow();
					for (int i = 0; i < dt.Columns.Count; i++)
					{
						// Assumes each later record has at least as many fields as the first line;
						// a shorter record throws IndexOutOfRangeException, caught below, leaving
						// rows already read in the table and returning false.
						NewRow[i] = fields[i];
					}
					dt.Rows.Add(NewRow);
				}

				//最後まで読めた
				return true;
			}
			catch (Exception e)
			{
				//エラーメッセージ用
				ShowErr(e.Message);
				//読み込み失敗を呼び出し元に返す
				return false;
			}
			finally
			{
				//ファイルを閉じる
				csv.Close();
			}
		}

		//エラーメッセージを画面に表示する
		private void ShowErr(string msg)
		{
			//エラー用のメッセージボックス
			MessageBox.Show(msg, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
