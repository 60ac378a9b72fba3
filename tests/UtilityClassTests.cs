/*
 * xUnit tests for UtilityClass's CSV writing and reading, each working on its own temporary file
 * that Dispose deletes. Reads go through a helper that watches for the error message box and
 * closes it, so a failing read does not block the test run.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SimpleCMS
{
	public class UtilityClassTests : IDisposable
	{
		private readonly string file = Path.GetTempFileName();
		private readonly UtilityClass util = new UtilityClass();
		//ReadCSVの戻り値
		private bool read;

		//テスト用ファイルを消す
		public void Dispose()
		{
			File.Delete(file);
		}

		//パス列と拡張子列に括り文字と区切り文字を含む値を1行入れたテーブル
		private DataTable MakeTable()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add(util.COL_PATH);
			dt.Columns.Add(util.COL_EXT);
			dt.Rows.Add("x", "q\"y,z");
			return dt;
		}

		//ReadCSVで読み込み（戻り値はreadに）、エラーボックスが開いたら見出しを取って閉じる
		private string ReadCSVClosingBox(DataTable dt, bool hasHeader)
		{
			string caption = null;
			// The WinForms timer ticks only while a message loop runs, as a modal box's does, so
			// the first open form it sees is the one ReadCSV shows; it stops after that first box.
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				if (Application.OpenForms.Count > 0)
				{
					timer.Stop();
					caption = Application.OpenForms[0].Text;
					Application.OpenForms[0].Close();
				}
			};
			timer.Start();
			read = util.ReadCSV(dt, hasHeader, file, ",", true);
			timer.Stop();
			return caption;
		}

		[Fact]
		public void SaveToCSVWritesQuotedOrBareFields()
		{
			//ヘッダ有り、括り文字は置換してエスケープ
			util.SaveToCSV(MakeTable(), file, true, ",", "\"", "\"\"", Encoding.Default);
			// Each field is wrapped in quotes and the inner quote is doubled, so q"y,z becomes
			// "q""y,z"; the header line comes from the column names.
			Assert.Equal(new[] { "\"ColPath\",\"ColExt\"", "\"x\",\"q\"\"y,z\"" }, File.ReadAllLines(file));

			//ヘッダ無し、括り文字無し
			util.SaveToCSV(MakeTable(), file, false, ",", "", "", Encoding.Default);
			Assert.Equal(new[] { "x,q\"y,z" }, File.ReadAllLines(file));
		}

		[Fact]
		public void ReadCSVReadsHeaderOrFirstLineAsData()
		{
			util.SaveToCSV(MakeTable(), file, true, ",", "\"", "\"\"", Encoding.Default);

			//ヘッダ有り：1行目は列名
			DataTable dt = new DataTable();
			Assert.Null(ReadCSVClosingBox(dt, true));
			Assert.True(read);
			Assert.Equal(util.COL_EXT, dt.Columns[1].ColumnName);
			Assert.Single(dt.Rows);
			Assert.Equal("q\"y,z", dt.Rows[0][util.COL_EXT]);

			//ヘッダ無し：1行目もデータ
			dt = new DataTable();
			Assert.Null(ReadCSVClosingBox(dt, false));
			Assert.Equal(2, dt.Rows.Count);
			// The saved header line is read as row 0, so its first field is ColPath.
			Assert.Equal(util.COL_PATH, dt.Rows[0][0]);
		}

		[Fact]
		public void ReadCSVShowsErrorAndKeepsRowsOnShortRecord()
		{
			//2件目のレコードが1行目より短いファイル
			File.WriteAllText(file, "a,b\nx,y\nz\n");
			DataTable dt = new DataTable();

			Assert.Equal("エラー", ReadCSVClosingBox(dt, true));
			Assert.False(read);
			Assert.Single(dt.Rows);
			Assert.Equal("y", dt.Rows[0]["b"]);
		}
	}
}
