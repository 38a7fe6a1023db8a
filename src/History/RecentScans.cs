/*
 * Keeps an in-memory list of recent scans and answers questions about it: which debtor addresses
 * were seen, whether a count threshold is reached, and how many scans fall in a calendar month.
 * Every Add goes through the single-item overload. That overload removes the entries with the
 * earliest ScannedAt before appending, so removal follows scan time and not insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.History
{
    internal class RecentScans
    {
        public static readonly int MaxItems = 30;

        /// <summary>
        /// Returns a copy, so callers cannot change the internal list through it.
        /// </summary>
        public Scan[] Items => _items.ToArray();

        private readonly List<Scan> _items = new List<Scan>();

        public RecentScans(IEnumerable<Scan> collection)
        {
            Add(collection);
        }

        public void Add(IEnumerable<Scan> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            foreach (Scan scan in collection)
            {
                Add(scan);
            }
        }

        public void Add(Scan item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            while (_items.Count > MaxItems)
            {
                RemoveOldest();
            }

            _items.Add(item);
        }

        private void RemoveOldest()
        {
            var oldest = GetOldestOrNull();
            if (oldest == null)
            {
                return;
            }
            _items.Remove(oldest);
        }

        public Scan GetOldestOrNull()
        {
            return _items.OrderBy(o => o.ScannedAt).FirstOrDefault();
        }

        public SwissQrBillAddress[] DistinctDebtorAddresses()
        {
            if (_items.Count == 0)
            {
                return new SwissQrBillAddress[0];
            }

            var distinct = new List<SwissQrBillAddress>();
            // Newest scans are visited first, so within each group of addresses that IsSameAs
            // treats as equal, the most recently scanned one is kept. The result is ordered newest
            // first, and scans without a debtor address are skipped.
            foreach (var item in _items.Where(o => o.DebtorAddress != null).OrderByDescending(o => o.ScannedAt))
            {
                if (!distinct.Any(o => o.IsSameAs(item.DebtorAddress)))
                {
                    distinct.Add(item.DebtorAddress);
                }
            }

            return distinct.ToArray();
        }

        public bool LessThan(int count)
        {
            // The threshold is clamped to MaxItems. With count 50 and MaxItems 30, LessThan is
            // true below 30 items and MoreThan is true at 30 or more.
            int max = Math.Min(count, MaxItems);
            return Items.Length < max;
        }

        public bool MoreThan(int count)
        {
            int max = Math.Min(count, MaxItems);
            return Items.Length >= max;
        }

        public int CountIn(DateTime earliest, int year, int month)
        {
            DateTime firstOfMonth = new DateTime(year, month, 1);
            DateTime firstNextMonth = firstOfMonth.AddMonths(1);
            // Counts scans at or after earliest that lie strictly after the start of the month and
            // before the first of the next month. For month 12, AddMonths moves the upper bound
            // into January of the following year.
            return Items.Where(o => o.ScannedAt >= earliest).Count(o => firstOfMonth < o.ScannedAt && o.ScannedAt < firstNextMonth);
        }
    }
}
