/*
 * Tracks a trial limited by a 30-day period and a monthly scan cap; reaching either one ends the
 * trial. Refresh reads the first scan date from the decrypted user settings and counts this
 * month's scans from the history. The count uses MaxScansPerMonthStartingAt as it stands when
 * Refresh runs. The expired title and text properties each return a localized message for the
 * first reason that applies, checked in a fixed order.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.History;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
	public class TrialInfo
	{
		/// <summary>
		/// With these defaults, an instance that has not been refreshed is in its trial month with
		/// unlimited scans. Its remaining duration is huge, because TrialDaysStartingAt defaults to
		/// DateTime.MaxValue.
		/// </summary>
		private DateTime _firstScanAt = DateTime.Today;
		private DateTime _unlimitedTrialEndingAt = DateTime.Today;
		private int _scansInMonth;
		private  readonly SingleAssemblyComponentResourceManager          _mainRes             = new SingleAssemblyComponentResourceManager (typeof (MainRes));

		public DateTime MaxScansPerMonthStartingAt { get; set; } = DateTime.MaxValue;

		public int MaxScansPerMonth { get; set; } = int.MaxValue;

		public DateTime TrialDaysStartingAt { get; set; } = DateTime.MaxValue;

		private TimeSpan MaxTrialDuration => TimeSpan.FromDays(30);
		private bool DurationEnded => RemainingDuration == TimeSpan.Zero;
		private bool ReachedScanLimit => RemainingScans == 0;
		public bool HasTrialEnded => DurationEnded || ReachedScanLimit;
		private bool HasLicenseKey { get; set; }

		internal void Refresh(Settings settings)
		{
			var helper = new EncryptedDataHelper(settings);

			// When the encrypted data fails its consistency check, every date becomes
			// DateTime.MinValue. RemainingDuration then clamps to zero, so the trial counts as
			// ended, and the unlimited month lies in the past.
			if (!helper.IsConsistent())
			{
				_firstScanAt = DateTime.MinValue;
				_unlimitedTrialEndingAt = DateTime.MinValue;
				MaxScansPerMonthStartingAt = DateTime.MinValue;
				TrialDaysStartingAt = DateTime.MinValue;
				return;
			}
			HasLicenseKey = settings.Data.HasLicenseKey();

	        var data = settings.Data.UserSpecific.Decrypt();
            // Without a recorded first scan, the current value is kept, which is today on first
            // use.
            _firstScanAt = data.FirstScanAt ?? _firstScanAt;

			// The unlimited month runs one calendar month from the first scan. AddMonths clamps to
			// the last day when the next month is shorter.
			_unlimitedTrialEndingAt = _firstScanAt.AddMonths(1);

			var target = new JsonScanPersister();
			var recentScan = new RecentScans(target.Load());
			// The later of the two dates is passed as the start of the counting range, together
			// with the current year and month.
			var coreDateRange = MaxScansPerMonthStartingAt > _unlimitedTrialEndingAt ? MaxScansPerMonthStartingAt : _unlimitedTrialEndingAt;
			_scansInMonth = recentScan.CountIn(coreDateRange, DateTime.Today.Year, DateTime.Today.Month);
		}

		private bool IsInTrialMonth()
		{
			return _unlimitedTrialEndingAt >= DateTime.Today;
		}

        public TimeSpan RemainingDuration
        {
            get
            {
                // Counts 30 days from the later of the first scan and TrialDaysStartingAt. A start
                // 10 days ago gives 20 days left; 40 days ago gives a negative value, which clamps
                // to zero.
                var remaining = (_firstScanAt > TrialDaysStartingAt ? _firstScanAt : TrialDaysStartingAt) - DateTime.Today + MaxTrialDuration;
                if (remaining < TimeSpan.Zero)
                {
                    return TimeSpan.Zero;
                }
                return remaining;
            }
        }

		public int RemainingScans
		{
			get
			{
				// Scans are unlimited while today is on or before the end of the unlimited month.
				if (IsInTrialMonth())
				{
					return int.MaxValue;
				}
				// For example, a limit of 50 with 60 counted scans gives -10, which clamps to 0
				// and makes ReachedScanLimit true.
				var remainingScans = MaxScansPerMonth - _scansInMonth;
				if (remainingScans < 0)
				{
					return 0;
				}
				return remainingScans;
			}
		}

		public string ExpiredTitle
		{
			get
			{
				if (DurationEnded)
				{
					return _mainRes.GetString("expiredTitle1");
				}

				// A limit of zero is reported as revoked. This check comes before
				// ReachedScanLimit, which is also true for a zero limit outside the trial month.
				if (MaxScansPerMonth == 0) // license key
				{
					return _mainRes.GetString("revokedTitle");
				}

				if (ReachedScanLimit)
				{
					return _mainRes.GetString("expiredTitle2");
				}

				// Null means no expiry reason applies.
				return null;
			}
		}

		public string ExpiredText
		{
			get
			{
				if (DurationEnded)
				{
					return _mainRes.GetString("expiredInfo1");
				}

				if (MaxScansPerMonth == 0) // license key
				{
					return _mainRes.GetString("revokedInfo");
				}
				
				// With a license key, this message is returned whenever the duration and
				// revocation checks don't apply, even if the scan limit is not reached.
				if (HasLicenseKey)
				{
					return String.Format(_mainRes.GetString("expiredInfoLimitedLicense"), MaxScansPerMonth);
				}

				if (ReachedScanLimit)
				{
					return String.Format(_mainRes.GetString("expiredInfo2"), MaxScansPerMonth);
				}

				return null;
			}
		}
	}
}
