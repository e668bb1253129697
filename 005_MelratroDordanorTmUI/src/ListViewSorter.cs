/*
 * Sorts the rows of a WinForms ListView by the text of one column, either as dates or as plain
 * strings, ascending or descending. ListViewSortHelper sets a ListViewSorter as the view's item
 * sorter, calls Sort, then clears the sorter again.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Melratro.Dordanor.Tm.UI {

	public class ListViewSorter : IComparer {

		private int m_Col;
		private SortOrder m_SortOrder;
		private ListViewSortDataType m_SortType;

		/// <summary>
		/// Compares column 0.
		/// </summary>
		public ListViewSorter( SortOrder columnSortOrder, ListViewSortDataType dataType) {
			this.m_Col = 0;
			this.m_SortOrder = columnSortOrder;
			this.m_SortType = dataType;
		}


		public ListViewSorter(int column, SortOrder columnSortOrder, ListViewSortDataType dataType) {
			this.m_Col = column;
			this.m_SortOrder = columnSortOrder;
			this.m_SortType = dataType;
		}

		public int Compare(object x, object y) {
			int result = 0;

			if (this.m_SortType == ListViewSortDataType.DateTime) {
				ListViewItem i1 = (ListViewItem)x;
				ListViewItem i2 = (ListViewItem)y;

				// Blank cells go after filled ones when ascending: a blank x against a filled y
				// gives 1.
				if (i1.SubItems[m_Col].Text.Length == 0 && i2.SubItems[m_Col].Text.Length > 0) {
					result = 1;
				} else if
					(i1.SubItems[m_Col].Text.Length > 0 && i2.SubItems[m_Col].Text.Length == 0) {
					result = -1;
				} else if
					(i1.SubItems[m_Col].Text.Length == 0 && i2.SubItems[m_Col].Text.Length == 0) {
					result = 0;
				} else {
					// DateTime.Parse reads the text with the current culture and throws on text it
					// cannot parse.
					DateTime dt1 = DateTime.Parse(i1.SubItems[m_Col].Text);
					DateTime dt2 = DateTime.Parse(i2.SubItems[m_Col].Text);

					result = DateTime.Compare(dt1, dt2);
				}

			} else if (this.m_SortType == ListViewSortDataType.String) {
				result = String.Compare(((ListViewItem)x).SubItems[m_Col].Text, ((ListViewItem)y).SubItems[m_Col].Text);
			} else {
				// Any other ListViewSortDataType value reaches here.
				throw new Exception("Invalid compare data type.");
			}

			// Negating flips every result, so blanks come first when descending; SortOrder.None
			// sorts as ascending.
			if (this.m_SortOrder == SortOrder.Descending)
				result *= -1;

			return result;
		}
	}

	public sealed class ListViewSortHelper {

		private ListViewSortHelper() {
			
		}

		public static void SortByColumn(ListView listView, int column, SortOrder columnSortOrder, ListViewSortDataType dataType) {
		
			listView.ListViewItemSorter = new ListViewSorter(column, columnSortOrder, dataType);
			listView.Sort();
			listView.ListViewItemSorter = null;

		}

	}

}
