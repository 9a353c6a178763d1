/*
 * Prints a PDF stream received over a WebSocket session, rendering each page to a 300-DPI bitmap.
 * The caller builds a PrintProcPdf and sets scale, left and top before calling print; scale
 * defaults to 0, which draws every page at zero size. print can first save a copy of the raw
 * stream, then loads the PDF and prints it through a PrintPage handler that advances a shared page
 * counter. Unlicensed jobs get a diagonal translucent watermark, and the EndPrint handler sends a
 * success message back to the session.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using PdfiumViewer;
using SuperSocket.SocketBase;
using SuperSocket.WebSocket;
using SuperSocket.WebSocket.Protocol;

namespace invoice_directprint
{
	abstract class PrintProc
	{

		//プリンタ名
		public string printer_name { get; set; }

		//送信者
		public WebSocketSession session { get; set; }

		//ライセンスチェック
		public bool is_licensed { get; set; }
		//拡大率
		public decimal scale { get; set; }
		//移動量（横）
		public decimal left { get; set; }
		//移動量（縦）
		public decimal top { get; set; }

		public PrintProc(string printer_name, WebSocketSession session, bool is_licensed)
		{
			this.printer_name = printer_name;
			this.session = session;
			this.is_licensed = is_licensed;
		}

		/// <summary>
		/// When data_save_folder exists, the stream must be seekable, because print rewinds it
		/// after saving the copy.
		/// </summary>
		public abstract void print(Stream stream, PdfData pdf_data);
	}

	/// <summary>
	/// PDF印刷処理
	/// </summary>
	class PrintProcPdf : PrintProc
	{
		public PrintProcPdf(string printer_name, WebSocketSession session, bool is_licensed)
			: base(printer_name, session, is_licensed)
		{
		}

		public override void print(Stream stream, PdfData pdf_data)
		{
			//印刷データ保存
			if(Directory.Exists(Properties.Settings.Default.data_save_folder))
			{
				//ファイル名
				string file_name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".pdf";
				// CreateNew throws if the name already exists, for example when two jobs start
				// within the same millisecond.
				using (var file_stream = new FileStream(Path.Combine(Properties.Settings.Default.data_save_folder, file_name), FileMode.CreateNew))
				{
					stream.CopyTo(file_stream);
				}
				// The copy leaves the stream at its end, so it is rewound before Pdfium reads it.
				stream.Position = 0;
			}

			//ファイルを読み込み
			PdfiumViewer.PdfDocument pdfDoc = PdfiumViewer.PdfDocument.Load(stream);
			// Index of the next page to print; each PrintPage call reads it and then increments
			// it.
			int page = 0;

			//印刷処理
			PrintDocument documentToPrint = new PrintDocument();
			// StandardPrintController prints without showing a progress dialog.
			documentToPrint.PrintController = new StandardPrintController();
			//印刷ユーザを指定
			if(printer_name != "")
			{
				// An empty name keeps the system's default printer.
				documentToPrint.PrinterSettings.PrinterName = printer_name;
			}

			//印刷
			documentToPrint.PrintPage += (sender, pd_e) =>
				{

					//画像サイズの指定
					float DPI = 300;
					SizeF base_page_size = pdfDoc.PageSizes[page];
					// Page sizes are in points at 72 per inch, truncated before scaling; a width
					// of 595.2 points becomes 595 * 300 / 72 = 2479 pixels.
					int widthPixel = (int)base_page_size.Width * (int)DPI / 72;
					int heightPixel = (int)base_page_size.Height * (int)DPI / 72;

					using (Image source_image = pdfDoc.Render(page, widthPixel, heightPixel, DPI, DPI, true))
					{

						//印刷見本の透かし
						if(!this.is_licensed)
						{
							using (Graphics g = Graphics.FromImage(source_image))
							{
								//おおきさ
								using (Font font = new Font("MS UI Gothic", 20))
								{
									//透かし文字の色
									using (Brush brush = new SolidBrush(Color.FromArgb(100, Color.Gray)))
									{
										//透かし文字を左上から右下に印刷
										float zoom_text = 1.0f;
										String text = "送状印刷";
										float text_width = g.MeasureString(text, font).Width;
										float text_height = font.GetHeight(g);

										// The smaller of the two zoom factors is used, so the text
										// fits both the width and the height with a 10% margin.
										float zoom_width = widthPixel / text_width * 0.9f;
										float zoom_height = heightPixel / text_height * 0.9f;
										if(zoom_width > zoom_height)
										{
											zoom_text = zoom_height;
										}
										else
										{
											zoom_text = zoom_width;
										}

										// The transforms move the origin to the page center,
										// rotate 45 degrees, then scale, and the text is offset by
										// half its size so its center lands on the page center.
										float tokasi_left = widthPixel / 2;
										float tokasi_top = heightPixel / 2;

										//相対座標から絶対座標に変換（透かしテキスト配置を真ん中に）
										g.TranslateTransform(tokasi_left, tokasi_top);
										//描画文字を45度回転
										g.RotateTransform(45);
										//描画文字を拡大
										g.ScaleTransform(zoom_text, zoom_text);
										//透かし文字の描画開始を文字の中心に
										PointF point = new PointF(-text_width / 2, -text_height / 2);
										//ここまでの変換処理を利用(埋め込み画像に透かし文字を描画)
										g.DrawString(text, font, brush, point);
									}
								}
							}
						}
						//透かし後の画像処理
						using (Image destination_image = new Bitmap(widthPixel, heightPixel))
						{
							SizeF new_page_size = new SizeF();
							// The target size is the page size in points times scale, not the
							// pixel size; at scale 1 a 2479-pixel render is drawn 595 pixels wide,
							// and the rest of the bitmap stays transparent.
							new_page_size.Width = base_page_size.Width * (float)this.scale;
							new_page_size.Height = base_page_size.Height * (float)this.scale;
							//画像サイズ変更
							using (Graphics g = Graphics.FromImage(destination_image))
							{

								//画像の伸縮
								g.DrawImage(source_image, 0, 0, new_page_size.Width, new_page_size.Height);
							}
							//印刷実施
							page = page + 1;
							// The offsets are truncated to whole units of the printer's Graphics.
							pd_e.Graphics.DrawImage(destination_image, (int)this.left, (int)this.top);
						}
					}

					// Compared after the increment, so printing stops once the last page index has
					// been drawn.
					pd_e.HasMorePages = page < pdfDoc.PageCount;
				};

			//印刷終了時
			documentToPrint.EndPrint += (sender, pd_e) =>
				{
					string result = JsonConvert.SerializeObject(new MessageData { command = "success", message = "" });
					// The success message is sent only when Print ran; if the dialog is cancelled,
					// nothing is sent.
					session.Send(result);
				};

			//プリンタの選択(プリンター設定)
			if(Properties.Settings.Default.show_dialog)
			{
				using (PrintDialog pd = new PrintDialog())
				{
					pd.PrinterSettings = documentToPrint.PrinterSettings;
					if(pd.ShowDialog() == DialogResult.OK)
					{
						documentToPrint.PrinterSettings = pd.PrinterSettings;
						documentToPrint.Print();
					}
				}
			}
			else
			{
				documentToPrint.Print();
			}

			// PrintDocument.Print runs the page handlers before it returns, so the document is no
			// longer needed here.
			pdfDoc.Dispose();
		}
	}
}
