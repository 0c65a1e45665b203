/*
 * Imports tour assignments from an Excel sheet into a rollout. ParseExcel reads the first
 * worksheet into a header map and data rows keyed by column number. ParseAssignmentData turns
 * those into ParsedResultAssignment rows, or throws an ExcelException that is shown to the user.
 * ImportExcel then makes two passes over the rows. The first finds or creates each titled tour,
 * sets its candidate user and may clear old assignments. The second assigns matching shops and
 * marks them hardcoded. MakeSnapshotOfFile can copy an uploaded file first.
 */
using ALVITIA.Excel;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Retail.Tourplanner.Algorithm;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;

namespace ALVITIA.Retail.Tourplanner.Services {
	public sealed class RolloutImportService : BaseService, IService {
		
		/// <summary>
		/// Builds a path under the user's Personal folder in Tourenplaner/category, creating the
		/// folders when they are missing.
		/// </summary>
		public string GetSnapshotFileName(string category, string filename) {
			string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Tourenplaner", category);
			Directory.CreateDirectory(directory);
			string path = Path.Combine(directory, this.GetSafeFilename(filename));
			Log.Debug("snapshot file: " + path);
			return path;
		}

		/// <summary>
		/// Splitting on invalid file-name characters and joining with nothing drops them, so
		/// "a/b.xlsx" becomes "ab.xlsx".
		/// </summary>
		public string GetSafeFilename(string filename) {
			return string.Join("", filename.Split(Path.GetInvalidFileNameChars()));
		}

		/// <summary>
		/// Copies the stream from its current position into the snapshot path and returns the path.
		/// File.Create overwrites an earlier snapshot of the same name.
		/// </summary>
		public string MakeSnapshotOfFile(Stream stream, string category, string filename) {
			string filepath = this.GetSnapshotFileName(category, filename);
			using (Stream target_stream = File.Create(filepath)) {
				stream.CopyTo(target_stream);
			}
			return filepath;
		}

		/// <summary>
		/// Returns null after showing a message box on any failure. ExcelException messages are
		/// shown alone, and other exceptions are shown in full. A workbook with no worksheets also
		/// gives null, with no message.
		/// </summary>
		public ParsedResultAssignment? ParseExcel(ALVITIA.Forms.IWindowContext window_context, string filepath) {
			try {
				Log.Information("Open excel file for parsing: " + filepath);
				using (FastExcel excel = new FastExcel(new FileInfo(filepath), readOnly: true)) {
					Log.Information($"Count of worksheets: {excel.Worksheets.Length}");
					// The return inside the loop means only the first worksheet is parsed.
					foreach (Worksheet worksheet in excel.Worksheets) {
						Log.Information("Import worksheet: " + worksheet.Name);
						worksheet.Read(0);
						var rows = worksheet.Rows.ToImmutableArray();
						Log.Information($"Count of rows: {rows.Length}");
						Row? header_cells = rows.FirstOrDefault();
						if (header_cells == null) {
							throw new ExcelException("No header row found!");
						}
						// Cells are keyed by column number with trimmed text, and null becomes
						// empty. Cells missing from a row are absent from its map, so later
						// lookups use TryGetValue.
						ImmutableDictionary<int, string> header_row = header_cells.Cells.ToImmutableDictionary(c => c.ColumnNumber, c => c.Value?.ToString()?.Trim() ?? string.Empty);
						Log.Debug("header_row: " + header_row.Join(","));
						ImmutableArray<ImmutableDictionary<int, string>> data_rows = rows.Skip(1).Select(r => r.Cells.ToImmutableDictionary(c => c.ColumnNumber, c => c.Value?.ToString()?.Trim() ?? string.Empty).ToImmutableDictionary()).ToImmutableArray();
						return this.ParseAssignmentData(header_row, data_rows);
					}
				}
			} catch (ExcelException ex) {
				Log.Information("Error while parsing excel file: " + ex.Message);
				Dialogs.OpenMessageBox(window_context, "Error while parsing excel file: \n\n" + ex.Message);
			} catch (Exception ex) {
				Log.Information($"Error while parsing excel file: {ex}");
				Dialogs.OpenMessageBox(window_context, $"Error while parsing excel file: \n\n{ex}");
			}
			return null;
		}

		/// <summary>
		/// A null parse result, as ParseExcel returns on failure, is ignored.
		/// </summary>
		public void ImportExcel(ParsedResultAssignment parsed, TourplannerContext context) {
			if (parsed == null) {
				return;
			}
			this.ImportAssignmentData(parsed, context);
		}

		/// <summary>
		/// Progress is sent once per row in each pass, so 10 rows report values 1 to 20 against a
		/// maximum of 20.
		/// </summary>
		private void ImportAssignmentData(ParsedResultAssignment parsed, TourplannerContext context) {
			RolloutSpecialEventDelegate trigger_after = Events.Empty;
			RolloutSpecialEventDelegate assignment_trigger_after = Events.Empty;
			Dictionary<TourplannerTourIdentifier, RolloutTour> rollout_tour_map = new();
			ImmutableArray<ParsedExcelRowAssignment> data_rows = parsed.Rows;
			int progress = 0;
			int progress_max = data_rows.Length * 2;
			void send_progress() { parsed.SendProgress?.Invoke((0, progress_max, ++progress)); }
			for (int row_i = 0; row_i < data_rows.Length; row_i += 1) {
				ParsedExcelRowAssignment parsed_row = data_rows[row_i];
				send_progress();
				TourTitle tour_title = new TourTitle(parsed_row.tour_title);
				string? user_name = parsed_row.user_name;
				// Tours are matched by exact title. An unknown title gets a new tour added to the
				// rollout.
				RolloutTour? rollout_tour = context.Rollout.Tours.EnumerateRaw().FirstOrDefault(t => t.Title == tour_title);
				if (rollout_tour == null) {
					rollout_tour = RolloutTour.Create(context.Rollout);
					rollout_tour.SetTitle(tour_title);
					context.Rollout.Tours.AddTour(rollout_tour);
				}
				// The map marks a title as handled, so repeated rows for the same tour set users
				// and clear assignments only once.
				if (!rollout_tour_map.ContainsKey(rollout_tour.tour_id)) {
					// Every tour sharing the title is updated, not just the first match.
					ImmutableArray<RolloutTour> matching_rollout_tours = context.Rollout.Tours.EnumerateRaw().Where(t => t.Title == tour_title).ToImmutableArray();
					foreach (RolloutTour tour in matching_rollout_tours) {
						if (!string.IsNullOrEmpty(user_name)) {
							// An unknown user name is logged and added to Errors, and the import
							// goes on.
							try {
								tour.SetUserName(user_name, TourplannerTourUserKind.Candidate, true);
							} catch (Exception ex) {
								Log.Warning(ex);
								parsed.Errors.Add("Der Benutzername " + user_name + " konnte nicht gefunden werden.");
							}
						}
						if (parsed.option_remove_existing_assignments) {
							foreach (RolloutShop shop in context.Rollout.Shops) {
								if (shop.HasShopAssignment(tour.tour_id)) {
									// Shops of this tour are reset to tour 0. The second pass uses
									// the same value when no tour matches.
									shop.SetShopAssignment(0, 0, AssignmentSource.HARDCODED, out assignment_trigger_after);
								}
							}
						}
						rollout_tour_map[tour.tour_id] = rollout_tour;
					}
				}
			}
			for (int row_i = 0; row_i < data_rows.Length; row_i += 1) {
				ParsedExcelRowAssignment parsed_row = data_rows[row_i];
				send_progress();
				TourTitle tour_title = new TourTitle(parsed_row.tour_title);
				string? shop_ext_id1 = parsed_row.shop_ext_id1;

				// If no shop has the exact ID, the first shop whose ID gives the same ToInteger
				// value is used. Rows with no matching shop are skipped without an error.
				int shop_ext_id1_int = shop_ext_id1.ToInteger();

				RolloutShop? rollout_shop = context.Rollout.Shops.FirstOrDefault(s => s.shop_ext_id1 == shop_ext_id1);
				if (rollout_shop == null) {
					rollout_shop = context.Rollout.Shops.FirstOrDefault(s => s.shop_ext_id1.ToInteger() == shop_ext_id1_int);
				}
				if (rollout_shop != null) {
					RolloutTour? rollout_tour = context.Rollout.Tours.EnumerateRaw().FirstOrDefault(t => t.Title == tour_title);
					// If no tour is found, the shop gets tour id 0 but is still marked hardcoded.
					rollout_shop.SetShopAssignment(rollout_tour?.tour_id ?? 0, 0, AssignmentSource.HARDCODED, out assignment_trigger_after);
					rollout_shop.SetIsHardcoded(true, out trigger_after);
				}
			}
			// Only the tours in the map values are locked and saved, after all shop changes.
			foreach (RolloutTour rollout_tour in rollout_tour_map.Values) {
				rollout_tour.IsLocked = true;
				rollout_tour.Save();
			}
			// The last trigger of the assignments and the last of the hardcoding are each run once,
			// after all changes.
			assignment_trigger_after();
			trigger_after();
		}

		/// <summary>
		/// Holds one data row with trimmed cell text. user_name is empty when the user column is
		/// missing.
		/// </summary>
		public class ParsedExcelRowAssignment {
			public string? shop_ext_id1;
			public string? tour_title;
			public string? user_name;
		}

		/// <summary>
		/// Rows are fixed at construction, and Errors collects messages during import. SendProgress
		/// defaults to a no-op taking (min, max, value).
		/// </summary>
		public class ParsedResultAssignment {
			public readonly ImmutableArray<ParsedExcelRowAssignment> Rows;
			public readonly List<string> Errors = new List<string>();
			public bool option_remove_existing_assignments;
			public Action<(double Min, double Max, double Value)> SendProgress = Events.Empty<(double Min, double Max, double Value)>;

			public ParsedResultAssignment(IEnumerable<ParsedExcelRowAssignment> rows) {
				this.Rows = rows.ToImmutableArray();
			}
		}

		/// <summary>
		/// Shop ID and tour columns are required, and the user column is optional. Rows lacking a
		/// shop ID or tour title are dropped, and the title passes through GetCleanUserName.
		/// </summary>
		private ParsedResultAssignment ParseAssignmentData(ImmutableDictionary<int, string> header_cells, ImmutableArray<ImmutableDictionary<int, string>> data_rows) {
			string[] preferred_dfd_column_names = new string[] { "shop_ext_id1", "DFD ID", "DFD-ID" };
			string[] preferred_tour_column_names = new string[] { "tour_title", "Tour (TP)", "Tour (geplant)", "Geplante Tour", "Tour" };
			string[] preferred_user_column_names = new string[] { "User", "user_name", "Merchandiser", "MD", "Zusatz" };
			int column_dfd_id = this._find_column(header_cells, preferred_dfd_column_names);
			int column_tour = this._find_column(header_cells, preferred_tour_column_names);
			int column_user = this._find_column(header_cells, preferred_user_column_names);
			if (column_dfd_id == 0) {
				throw new ExcelException("Es wurde keine Spalte mit der DFD-ID des Shops gefunden. Die Spalte muss einen der folgenden Namen haben: " + preferred_dfd_column_names.Join(", "));
			}
			if (column_tour == 0) {
				throw new ExcelException("Es wurde keine Spalte mit der Tour-Nummer gefunden. Die Spalte muss einen der folgenden Namen haben: " + preferred_tour_column_names.Join(", "));
			}
			List<ParsedExcelRowAssignment> rows = new List<ParsedExcelRowAssignment>();
			foreach (ImmutableDictionary<int, string> rowValues in data_rows) {
				string shop_ext_id1, tour_title, user_name;
				// TryGetValue leaves the out variable null on a miss, so the ternary turns a
				// missing cell into an empty string.
				shop_ext_id1 = rowValues.TryGetValue(column_dfd_id, out shop_ext_id1) ? shop_ext_id1 : string.Empty;
				tour_title = rowValues.TryGetValue(column_tour, out tour_title) ? tour_title : string.Empty;
				user_name = rowValues.TryGetValue(column_user, out user_name) ? user_name : string.Empty;
				if (!string.IsNullOrEmpty(shop_ext_id1) && !string.IsNullOrEmpty(tour_title)) {
					ParsedExcelRowAssignment parsed_row = new ParsedExcelRowAssignment {
						shop_ext_id1 = shop_ext_id1,
						tour_title = tour_title.GetCleanUserName() ?? string.Empty,
						user_name = user_name,
					};
					rows.Add(parsed_row);
				}
			}
			return new ParsedResultAssignment(rows);
		}

		/// <summary>
		/// Returns the column of the first preferred name found anywhere in the header, compared
		/// with EqualsWithIgnoreCase. List order wins over column order: with "Tour" in column 2
		/// and "tour_title" in column 5, this returns 5. A result of 0 means not found.
		/// </summary>
		private int _find_column(ImmutableDictionary<int, string> header_cells, string[] preferred_column_names) {
			foreach (string preferred_dfd_column_name in preferred_column_names) {
				foreach (KeyValuePair<int, string> entry in header_cells) {
					if ((entry.Value ?? string.Empty).EqualsWithIgnoreCase(preferred_dfd_column_name ?? string.Empty)) {
						return entry.Key;
					}
				}
			}
			return 0;
		}
	}
}
