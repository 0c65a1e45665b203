/*
 * Builds a demonstration grid of 3000 generated rows with checkbox, text, dropdown, image and
 * two-line header columns, then makes it the view's content. Every column is added before the data
 * source is set. The dropdown column's popup grid is fed from a separate set of 1000 random names,
 * which its update command filters by the typed words. Its select command writes the chosen name
 * back, upper-cased, into the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridExample : ContentView
	{
		internal class TestRow
		{
			public string Name { get; set; }
			public string RandomNumber { get; set; }
			public string RandomNumber2 { get; set; }
			public string RandomNumber3 { get; set; }

			public override string ToString()
			{
				return "Name=" + Name;
			}
		}

		internal class TestRow2
		{
			public string Name { get; set; }

			public override string ToString()
			{
				return "Name=" + Name;
			}
		}


		public DataGridExample(IWindowContext window_context)
		{
			var grid = new DataGridControl(window_context);

			{
				// The checkbox value comes from the first digit of RandomNumber2: '0' to '4' gives
				// "1" and anything else gives "0". For example, "37215" gives "1" and "80412"
				// gives "0". Its filter cell uses the select-all/none checkbox filter.
				var column = new DataGridCheckboxColumn
				{
					Header = new string[] { "Check 1" },
					Filter = new DataGridFilterDefinition[] { new DataGridFilterDefinition { Type = DataGridFilterType.CUSTOM_CHECKBOX_ALL } },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.RandomNumber2[0] < '5' ? "1" : "0"
					},
					Width = 60
				};
				grid.Columns.Add(column);
			}


			{
				var column = new DataGridTextColumn
				{
					Header = new string[] { "Name" },
					Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.COUNT } },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.Name
					}
				};
				grid.Columns.Add(column);
			}


			{
				// The test names are created inside the factory callback, so each call of the
				// callback works on its own random set.
				var column = new DataGridPopupColumn
				{
					Header = new string[] { "Dropdown" },
					Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.COUNT } },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.Name
					},
					PropertyPopupControl = new DataGridSelectControl.Factory((DataGridSelectControl.Configuration config) =>
					{
						var testdata = CreateTestRows2();
						config.UpdateCommand = new Command<DataGridPopupUpdateEventArgs>((DataGridPopupUpdateEventArgs e) =>
						{
							Log.Debug("filter by: " + e.Text);

							// The typed text is split on spaces, commas, periods and semicolons,
							// and empty pieces are dropped, so ",," yields no words and the whole
							// set is shown.
							var delimiters = new char[] { ' ', ',', '.', ';' };
							var words = e.Text.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
							IEnumerable<TestRow2> items2;
							if (words.Length > 0)
							{
								// Keeps names that contain every word, ignoring case; e.g. the
								// words "bek ol" both match "Abekol".
								var rr1 = from o in testdata
										  where words.All(word => o.Name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
										  select o;

								// Names that start with at least one word come first. StartsWith
								// here is case-sensitive, so "Abe" counts as a prefix of "Abekol"
								// and "abe" does not.
								var rr2 = from o in rr1
										  where (from word in words
												 where o.Name.StartsWith(word) select word)
												 .Count() > 0
										  select o;


								// The rest of rr1, filtered with None over the same StartsWith
								// test, is appended after the prefix matches.
								var rr3 = from o in rr1
												   where words.None(word => o.Name.StartsWith(word))
												   select o;

								items2 = rr2.Concat(rr3);
							}
							else
							{
								items2 = testdata;
							}
							// At most 200 items reach the popup grid, and the LINQ queries stay
							// deferred until the grid enumerates them.
							items2 = items2.Take(200);

							config.Grid.SetDataSource(items2);
						});
						config.Grid.Columns.Add(new DataGridTextColumn
						{
							Header = new string[] { },
							Filter = new DataGridFilterDefinition[] { },
							PropertyValue = new DataGridPropertyAccess<string, TestRow2>
							{
								Load = (o) => o.Name
							},
							IsReadonly = true,
							Width = 350
						});
						// When Item1 is a TestRow and Item2 a TestRow2, the picked name is copied
						// upper-cased into Name, e.g. "Abekol" becomes "ABEKOL"; any other pair of
						// values is ignored.
						config.SelectCommand = new Command<(object, object)>((tuple) =>
						{
							if (tuple.Item1 is TestRow row)
							{
								if (tuple.Item2 is TestRow2 row2)
								{
									row.Name = row2.Name.ToUpper();
								}
							}
						});
					})
				};
				grid.Columns.Add(column);
			}



			{
				// Every row shows the same image. Clicking it runs a per-row command that opens a
				// message box with the row's ToString text, e.g. "Name=5 aaaaaa".
				var column = new DataGridImageColumn()
				{
					Header = new string[] { "" },
					PropertyImage = new DataGridBasePropertyAccess<ImageResource, TestRow>
					{
						Load = (o) => AssetsForms.IMAGE_APPLICATION_FORM_EDIT
					},
					PropertyCommand = new DataGridBasePropertyAccess<Xamarin.Forms.Command, TestRow>
					{
						Load = (o) => new Command(() =>
						{
							Dialogs.OpenMessageBox(window_context, $"{o}");
						})
					},
					UseOriginalSize = true,
					Width = 28
				};
				grid.Columns.Add(column);
			}

			{
				var column = new DataGridTextColumn
				{
					Header = new string[] { "Random Number" },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.RandomNumber
					}
				};
				grid.Columns.Add(column);
			}

			{
				// A two-entry header gives this column two header lines, and its first entry
				// repeats the previous column's header.
				var column = new DataGridTextColumn
				{
					Header = new string[] { "Random Number", "Test 2" },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.RandomNumber2
					},
					IsReadonly = true
				};
				grid.Columns.Add(column);
			}

			{
				var column = new DataGridTextColumn
				{
					Header = new string[] { "Random Number", "Test 3" },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.RandomNumber3
					},
					Width = 150
				};
				grid.Columns.Add(column);
			}

			{
				var column = new DataGridTextColumn
				{
					Header = new string[] { "XXX", "Test 4" },
					PropertyValue = new DataGridPropertyAccess<string, TestRow>
					{
						Load = (o) => o.RandomNumber3
					},
					Width = 550
				};
				grid.Columns.Add(column);
			}

			var r = new Random();

			var list = new List<TestRow>();
			var testd = "";
			// testd grows by one 'a' per row until it holds 100, then resets to empty, so the
			// names cycle every 101 rows. Row 0 is "0 a", row 99 is "99 " followed by 100 a's, and
			// row 100 is "100 " with no suffix.
			for (int x = 0; x < 3000; x++)
			{
				if (testd.Length < 100)
				{
					testd += "a";
				}
				else
				{
					testd = "";
				}
				// r.Next() % 100000 lies between 0 and 99999, so each random field holds one to
				// five digits.
				list.Add(new TestRow
				{
					Name = $"{x} {testd}",
					RandomNumber = (r.Next() % 100000).ToString(),
					RandomNumber2 = (r.Next() % 100000).ToString(),
					RandomNumber3 = (r.Next() % 100000).ToString(),
				});
			}


			grid.SetDataSource(list);

			Content = grid;
		}

		/// <summary>
		/// Builds 1000 six-letter names that alternate vowel and consonant, starting with a vowel,
		/// e.g. "Abekol". The first += starts from a null Name, which string concatenation treats
		/// as empty. Duplicate names are possible.
		/// </summary>
		internal TestRow2[] CreateTestRows2()
		{
			var list = new List<TestRow2>();

			var consonants = "BCDFGHJKLMNPQRSTVXZ";
			var vowels = "AEIOU";

			var r = new Random();

			for (int x = 0; x < 1000; x++)
			{
				var h = new TestRow2();

				h.Name += vowels[((r.Next() % vowels.Length))];
				h.Name += consonants[((r.Next() % consonants.Length))];

				h.Name += vowels[((r.Next() % vowels.Length))];
				h.Name += consonants[((r.Next() % consonants.Length))];

				h.Name += vowels[((r.Next() % vowels.Length))];
				h.Name += consonants[((r.Next() % consonants.Length))];

				h.Name = h.Name.ToLower().UppercaseFirst();

				list.Add(h);
			}

			return list.ToArray();
		}
	}
}
