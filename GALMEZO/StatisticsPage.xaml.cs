/*
 * Shows game statistics over a chosen time range, drawn from the Events, Games and Players tables.
 * When the page is initialized it reads the oldest and newest event times, picks the last seven
 * days by default and starts one background loop. That loop waits on IsInvalidated, then splits
 * the range into buckets of ten minutes, hours, days, weeks, months or years, with up to two
 * padding buckets on each side. It queries one Plot per enabled series plus the list of games in
 * range, then raises change notifications for the bound properties. Property setters and the
 * slider drag handlers only set the event and the busy flag, so rapid changes merge into a single
 * rebuild.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Database;
using static GALMEZO.PlotCanvas;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace GALMEZO
{



  public partial class StatisticsPage : System.Windows.Controls.Page , INotifyPropertyChanged
  {


    public event PropertyChangedEventHandler PropertyChanged;




    /// <summary>
    /// Axis labels for the in-range buckets; the two leading padding buckets and any trailing ones
    /// are skipped.
    /// </summary>
    public String[] Titles { get; set; } = new String[0];

    /// <summary>
    /// One Plot per enabled series, in the order games, gains, players, duration; replaced as a
    /// whole on each rebuild.
    /// </summary>
    public IEnumerable<Plot> Plots { get; set; } = new List<Plot>();
    public IEnumerable<Game> Games { get; private set; } = new List<Game>();
    /// <summary>
    /// Wake-up signal for the rebuild loop. Setting it more than once before the loop wakes still
    /// causes only one pass, because the loop resets it straight after Wait returns.
    /// </summary>
    protected ManualResetEventSlim IsInvalidated { get; private set; } = new ManualResetEventSlim();


    /// <summary>
    /// Line colours handed to the Plot constructor of each series.
    /// </summary>
    public Brush GamesStroke { get; private set; } = new SolidColorBrush(Color.FromRgb(48, 156, 135));
    public Brush GainsStroke { get; private set; } = new SolidColorBrush(Color.FromRgb(231, 76, 60));
    public Brush PlayersStroke { get; private set; } = new SolidColorBrush(Color.FromRgb(42, 87, 105));
    public Brush GamesDurationStroke { get; private set; } = new SolidColorBrush(Color.FromRgb(126, 87, 194));


    /// <summary>
    /// All four times start at the current Unix timestamp, so the range is valid before the
    /// database has been read.
    /// </summary>
    public StatisticsPage()
    {
      try
      {
        MinTime = MaxTime = LowerTime = HigherTime = DatTimeEx.DateTimeToUnixTimestamp(DateTime.Now);
        InitializeComponent();
        DataContext = this;
      }
      catch (Exception ex)
      {
        // Logs which method failed and rethrows; the rest of the page's members handle exceptions
        // the same way.
        xLog.LogMethod(this);
        throw;
      }
    }






    /// <summary>
    /// Must finish before any rebuild can run, because the background loop is started only here.
    /// </summary>
    protected override async void OnInitialized(EventArgs e)
    {

      try
      {

        base.OnInitialized(e);



        // Fills MinTime and MaxTime from the database before the default range is derived from
        // them.
        await updateMinMaxTimesAsync();



        HigherTime = MaxTime;
        // 86400 * 6 is six days in seconds. If the newest event is on day 10, LowerTime lands on
        // day 4, and the rebuild turns that into seven whole days of daily buckets. Math.Max keeps
        // LowerTime from going before the oldest event.
        LowerTime = Math.Max(MinTime, MaxTime - 86400 * 6);

        // Set before the loop starts, so its first Wait returns at once and draws the default
        // range.
        IsInvalidated.Set();

        this.NotifyPropertyChanged(PropertyChanged, nameof(HigherTime), nameof(LowerTime));
        // Starts the endless loop. It must be called only once, since each call adds another loop
        // waiting on the same event.
        OnInvalidated();


      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }




    /// <summary>
    /// Unix timestamps of the oldest and newest event, or the construction time when no events
    /// exist.
    /// </summary>
    public Int64 MinTime { get; set; }
    public Int64 MaxTime { get; set; }


    /// <summary>
    /// The setters of LowerTime and HigherTime neither notify nor invalidate. A new range is drawn
    /// only after the next IsInvalidated.Set, for example when a slider drag is completed.
    /// </summary>
    private Int64 _lowerTime = 0;
    public Int64 LowerTime
    {
      get
      {
        return _lowerTime;
      }
      set
      {
        _lowerTime = value;
      }
    }

    private Int64 _higherTime = 0;
    public Int64 HigherTime
    {
      get
      {
        return _higherTime;
      }
      set
      {
        _higherTime = value;
      }
    }

    /// <summary>
    /// True only after a pass that used weekly buckets; set together with Titles.
    /// </summary>
    public Boolean PeriodsEnabled { get; set; }



    /// <summary>
    /// Busy flag. It is raised by the setters and the drag start, and cleared only by the loop once
    /// no further invalidation is pending.
    /// </summary>
    public Boolean IsUpdatingPlots { get; private set; }




    /// <summary>
    /// Switches the average values from range totals to per-bucket means, and the average titles
    /// with them.
    /// </summary>
    private Boolean _isAvg = false;
    public Boolean IsAvg
    {
      get
      {
        return _isAvg;
      }
      set
      {
        _isAvg = value;
        IsInvalidated.Set();
        IsUpdatingPlots = true;
        this.NotifyPropertyChanged(PropertyChanged, nameof(IsUpdatingPlots));
      }
    }


    /// <summary>
    /// Written by the plot methods as a side effect of each pass. A series that is disabled keeps
    /// its last value, which its Visibility property hides.
    /// </summary>
    public Double PlayersAvg { get; private set; }
    public Double GainsAvg { get; private set; }
    public Double GamesAvg { get; private set; }
    public TimeSpan DurationAvg { get; private set; }


    protected async Task updateMinMaxTimesAsync()
    {
      try
      {

        // The cast to a nullable type makes Min and Max return null on an empty table instead of
        // throwing, and the ?? then keeps the constructor's timestamp.
        var t1 = await DatabaseContext.BeginTransactionAsyc(db => db.Events.Min(e => (Int64?)e.Time));
        MinTime = t1 ?? MinTime;
        var t2 = await DatabaseContext.BeginTransactionAsyc(db => db.Events.Max(e => (Int64?)e.Time));
        MaxTime = t2 ?? MaxTime;

        this.NotifyPropertyChanged(PropertyChanged, nameof(MinTime), nameof(MaxTime));

      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }


    /// <summary>
    /// Only shows the busy state while dragging; no rebuild starts until the drag is completed.
    /// </summary>
    protected void RangeSlider_ThumbDragStarted(object sender, RoutedEventArgs e)
    {
      try
      {
        IsUpdatingPlots = true;
        this.NotifyPropertyChanged(PropertyChanged, nameof(IsUpdatingPlots));
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }
    /// <summary>
    /// Triggers one rebuild with whatever LowerTime and HigherTime the bindings wrote during the
    /// drag.
    /// </summary>
    protected void RangeSlider_ThumbDragCompleted(object sender, RoutedEventArgs e)
    {
      try
      {
        IsInvalidated.Set();
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }



    protected void OnInvalidated()
    {
      try
      {
        // Runs on the thread pool. Its waits and the blocking .Result calls therefore never hold
        // the UI thread.
        Task.Run(async () =>
        {
          while (true)
          {
            IsInvalidated.Wait();
            // Resetting right after waking means any Set during this pass schedules exactly one
            // more pass.
            IsInvalidated.Reset();
            IsUpdatingPlots = true;
            this.NotifyPropertyChanged(PropertyChanged, nameof(IsUpdatingPlots));
            try
            {
              IEnumerable<Tuple<DateTime, DateTime, string>> periods = null;

              // IterHigher is midnight after the last selected day, so a single day still gives an
              // interval of 1.
              var IterHigher = DatTimeEx.UnixTimestampToDateTime(HigherTime).Date.AddDays(1);
              var IterLower = DatTimeEx.UnixTimestampToDateTime(LowerTime).Date;


              // Midnight after the newest event. Trailing padding buckets are added only while the
              // range ends before it, so no buckets are drawn beyond the data.
              var MaxDate = DatTimeEx.UnixTimestampToDateTime(MaxTime).Date.AddDays(1);


              var interval = (IterHigher - IterLower).TotalDays;
              // For example, 21 days gives ceil(3) = 3, which is below 4, so daily buckets are
              // used; 22 days gives 4, which moves on to weeks.
              var weekInterval = Math.Ceiling(interval / 7);
              // Calendar months touched, counted inclusively from IterHigher. March to May of the
              // same year gives 5 - 3 + 1 = 3.
              var monthInterval = IterHigher.Year * 12 + IterHigher.Month - IterLower.Year * 12 - IterLower.Month + 1;
              var yearInterval = IterHigher.Year - IterLower.Year + 1;


              List<Tuple<DateTime, DateTime, String>> s = new List<Tuple<DateTime, DateTime, String>>();

              // pCount counts the trailing padding buckets actually added (0 to 2). The two
              // leading ones are always added, which is why later code skips 2.
              Int32 pCount = 0, _ = 0;

              Boolean IsFirstWeek = false;
              // Branches go from finest to coarsest: one day uses 10-minute buckets, 2 to 3 days
              // hourly, up to 21 days daily, up to 3 months weekly, up to 3 years monthly, and
              // beyond that yearly.
              if (interval <= 1)
              {                                                                                             //Hours
                AvgTitleIdx = 0;
                int k = 10;
                // Two 10-minute padding buckets are placed before midnight. For a single day with
                // room after it, this gives 2 + 144 + 2 = 148 buckets, of which 144 are in range.
                IterLower = IterLower.AddMinutes(-2 * k);
                for (_ = 0; _ < 2; _++)
                {
                  if (IterHigher < MaxDate)
                  {
                    IterHigher = IterHigher.AddMinutes(k);
                    pCount++;
                  }
                }
                for (Int32 i = 0; IterLower < IterHigher; i++)
                {
                  var NextIter = IterLower.AddMinutes(k);
                  // Only buckets starting on the hour are labelled, so the 23:40 and 23:50 padding
                  // buckets get empty labels.
                  s.Add(new Tuple<DateTime, DateTime, string>(IterLower, NextIter, IterLower.Minute == 0 ? IterLower.ToString("HH") : String.Empty));
                  IterLower = NextIter;
                }
              }
              else if (interval < 4)
              {                                                                                             //Days

                AvgTitleIdx = 0;
                int k = 1;
                IterLower = IterLower.AddHours(-2 * k);
                for (_ = 0; _ < 2; _++)
                {
                  if (IterHigher < MaxDate)
                  {
                    IterHigher = IterHigher.AddHours(k);
                    pCount++;
                  }
                }

                for (Int32 i = 0; IterLower < IterHigher; i++)
                {
                  var NextIter = IterLower.AddHours(k);
                  // i == 2 is the first in-range bucket, so it and every midnight also show the
                  // date.
                  s.Add(new Tuple<DateTime, DateTime, string>(IterLower, NextIter, IterLower.ToString(IterLower.Hour == 0 || i == 2 ? "HH\r\n dd MMMM" : "HH")));
                  IterLower = NextIter;
                }
              }
              else if (weekInterval < 4)
              {                                                                                             //Weeks
                AvgTitleIdx = 1;
                int k = 1;
                IterLower = IterLower.AddDays(-2 * k);
                for (_ = 0; _ < 2; _++)
                {
                  if (IterHigher < MaxDate)
                  {
                    IterHigher = IterHigher.AddDays(k);
                    pCount++;
                  }
                }
                for (Int32 i = 0; IterLower < IterHigher; i++)
                {
                  var NextIter = IterLower.AddDays(k);
                  // The long date format appears on the first bucket in range and on the first day
                  // of a year; all other buckets show month and day.
                  s.Add(new Tuple<DateTime, DateTime, string>(IterLower, NextIter, IterLower.ToString(IterLower.DayOfYear == 1 || i == 2 ? "D" : "M")));
                  IterLower = NextIter;
                }
              }
              else if (monthInterval < 4)
              {                                                                                             //Months
                AvgTitleIdx = 2;

                var beginWeek = IterLower;

                // Moves back to Monday. Wednesday (3) moves by 1 - 3 = -2; Sunday (0) moves by -6
                // to the Monday before it.
                beginWeek = beginWeek.AddDays((int)beginWeek.DayOfWeek == 0 ? -6 : 1 - (int)beginWeek.DayOfWeek);
                IterHigher = IterHigher.AddDays(-1);
                // First steps back to the last selected day, then forward to the Sunday ending its
                // week. Wednesday moves by +4; Sunday stays.
                IterHigher = IterHigher.AddDays((int)IterHigher.DayOfWeek == 0 ? 0 : 7 - (int)IterHigher.DayOfWeek);

                var step = 7;
                beginWeek = beginWeek.AddDays(-2 * step);
                for (_ = 0; _ < 2; _++)
                {
                  if (IterHigher < MaxDate)
                  {
                    IterHigher = IterHigher.AddDays(step);
                    pCount++;
                  }
                }

                for (Int32 i = 0; beginWeek < IterHigher; i++)
                {
                  var NextIter = beginWeek.AddDays(step);
                  s.Add(new Tuple<DateTime, DateTime, string>(beginWeek, NextIter, beginWeek.ToString("M")));
                  beginWeek = NextIter;
                }
                // An extra zero-length entry whose label is the Monday after the last bucket. It
                // is dropped from periods but still counted in Titles, so Titles has one entry
                // more than the in-range buckets in this mode.
                s.Add(new Tuple<DateTime, DateTime, string>(IterHigher, IterHigher, beginWeek.ToString("M")));
                IsFirstWeek = true;
              }
              else if (yearInterval < 4)
              {                                                                                             //Years
                AvgTitleIdx = 3;

                // Month buckets start on the 1st. IterHigher becomes the 1st of the month after
                // the one containing the day past the range.
                var beginMonth = new DateTime(IterLower.Year, IterLower.Month, 1);

                IterHigher = new DateTime(IterHigher.Year, IterHigher.Month, 1);


                IterHigher = IterHigher.AddMonths(1);

                var step = 1;

                beginMonth = beginMonth.AddMonths(-2 * step);

                for (_ = 0; _ < 2; _++)
                {
                  if (IterHigher < MaxDate)
                  {
                    IterHigher = IterHigher.AddMonths(step);
                    pCount++;
                  }
                }

                for (Int32 i = 0; beginMonth < IterHigher; i++)
                {
                  var NextIter = beginMonth.AddMonths(step);
                  s.Add(new Tuple<DateTime, DateTime, string>(beginMonth, NextIter, beginMonth.ToString(beginMonth.Month == 1 || i == 2 ? "Y" : "MMMM")));
                  beginMonth = NextIter;
                }
              }
              else
              {                                                                                             //Years+
                AvgTitleIdx = 4;

                // Two padding years are built in directly by starting two years early; the end is
                // January 1st of the year after the range.
                DateTime beginYear = new DateTime(IterLower.Year - 2, 1, 1);

                IterHigher = new DateTime(IterHigher.Year + 1, 1, 1);

                for (_ = 0; _ < 2; _++)
                {
                  if (IterHigher < MaxDate)
                  {
                    IterHigher = IterHigher.AddYears(1);
                    pCount++;
                  }
                }


                while (beginYear < IterHigher)
                {
                  var NextIter = beginYear.AddYears(1);
                  s.Add(new Tuple<DateTime, DateTime, string>(beginYear, NextIter, beginYear.Year.ToString()));
                  beginYear = NextIter;
                }



              }


              // Drops the zero-length weekly end entry so that it is never queried or averaged.
              periods = IsFirstWeek ? s.Take(s.Count - 1) : s;

              var plotTasks = new List<Task<Plot>>();
              // Each call starts its query at once, so the enabled series and the games query run
              // together. For every series, the in-range slice starts at index 2 and holds all
              // buckets but the padding; seven daily buckets with two trailing ones give 11 - 2 -
              // 2 = 7.
              if (IsGamesEnabled)
                plotTasks.Add(PlotGamesCountAsync(periods, 2, periods.Count() - 2 - pCount));
              if (IsGainsEnabled)
                plotTasks.Add(PlotGainsAsync(periods, 2, periods.Count() - 2 - pCount));
              if (IsPlayersEnabled)
                plotTasks.Add(PlotPlayersAsync(periods, 2, periods.Count() - 2 - pCount));
              if (IsGamesDurationEnabled)
                plotTasks.Add(PlotGamesDurationAsync(periods, 2, periods.Count() - 2 - pCount));


              // Blocks this pool thread until the games are read. The plot results are then
              // collected the same way.
              Games = GetGamesAsync(periods, 2, periods.Count() - 2 - pCount).Result;



              Plots = plotTasks.Select(t => t.Result).ToArray();
              Titles = s.Skip(2).Take(s.Count - 2 - pCount).Select(t => t.Item3).ToArray();


              PeriodsEnabled = IsFirstWeek;

              // The average, visibility and title properties depend on values this pass just set
              // (the averages, AvgTitleIdx) or on the flags, so all of them are announced together
              // with the new data.
              this.NotifyPropertyChanged(PropertyChanged, nameof(Titles), nameof(PeriodsEnabled), nameof(Plots), nameof(Games), nameof(GamesAvg), nameof(PlayersAvg),nameof(GainsAvg), nameof(DurationAvg), nameof(GamesAvgVisibility),nameof(PlayersAvgVisibility), nameof(GainsAvgVisibility), nameof(DurationAvgVisibility), nameof(GamesAvgTitle), nameof(PlayersAvgTitle), nameof(GainsAvgTitle), nameof(DurationAvgTitle));
            }
            catch (Exception ex)
            {
              // A failed pass is logged and swallowed. The previous Plots stay on screen and the
              // loop goes back to waiting.
              xLog.LogMethod(this);
              xLog.LogException(ex);

            }
            finally
            {
              // If a Set arrived during this pass, the busy flag stays up, because the next pass
              // starts immediately.
              if (!IsInvalidated.IsSet)
              {
                IsUpdatingPlots = false;
                this.NotifyPropertyChanged(PropertyChanged, nameof(IsUpdatingPlots));

              }
            }

          }
        });
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }



    private Boolean _isGamesEnabled = true;
    public Boolean IsGamesEnabled
    {
      get
      {
        return _isGamesEnabled;
      }
      set
      {
        // Only invalidates; the loop raises the busy flag when it wakes. The visibility and title
        // properties follow after the next pass.
        _isGamesEnabled = value;
        IsInvalidated.Set();
      }
    }

    private Boolean _isGainsEnabled = true;
    public Boolean IsGainsEnabled
    {
      get
      {
        return _isGainsEnabled;
      }
      set
      {
        _isGainsEnabled = value;
        IsInvalidated.Set();
      }
    }

    private Boolean _isPlayersEnabled = true;
    public Boolean IsPlayersEnabled
    {
      get
      {
        return _isPlayersEnabled;
      }
      set
      {
        _isPlayersEnabled = value;
        IsInvalidated.Set();
      }
    }


    private Boolean _isGamesDurationEnabled = true;
    public Boolean IsGamesDurationEnabled
    {
      get
      {
        return _isGamesDurationEnabled;
      }
      set
      {
        _isGamesDurationEnabled = value;
        IsInvalidated.Set();
        // Unlike the other series toggles, this one also shows the busy state immediately.
        IsUpdatingPlots = true;
        this.NotifyPropertyChanged(PropertyChanged, nameof(IsUpdatingPlots));
      }
    }






    /// <summary>
    /// Hides the average of a disabled series. Its value is not recomputed while the series is off.
    /// </summary>
    public Visibility GamesAvgVisibility
    {
      get
      {
        if (!IsGamesEnabled)
        {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }
    public Visibility GainsAvgVisibility
    {
      get
      {
        if (!IsGainsEnabled)
        {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }
    public Visibility PlayersAvgVisibility
    {
      get
      {
        if (!IsPlayersEnabled)
        {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }
    public Visibility DurationAvgVisibility
    {
      get
      {
        if (!IsGamesDurationEnabled)
        {
          return Visibility.Collapsed;
        }
        return Visibility.Visible;
      }
    }



    /// <summary>
    /// Column into AvgTitles: 0 for 10-minute and hourly buckets, 1 daily, 2 weekly, 3 monthly, 4
    /// yearly.
    /// </summary>
    public Int32 AvgTitleIdx { get; private set; } = 0;

    /// <summary>
    /// Rows are series (0 games, 1 gains, 2 players, 3 duration); columns follow AvgTitleIdx.
    /// </summary>
    readonly String[,] AvgTitles = new[,]
    {
      { Properties.Resources.pageStatistics_AvgGames_Hour, Properties.Resources.pageStatistics_AvgGames_Day, Properties.Resources.pageStatistics_AvgGames_Week, Properties.Resources.pageStatistics_AvgGames_Month, Properties.Resources.pageStatistics_AvgGames_Year },
      { Properties.Resources.pageStatistics_AvgGains_Hour, Properties.Resources.pageStatistics_AvgGains_Day, Properties.Resources.pageStatistics_AvgGains_Week, Properties.Resources.pageStatistics_AvgGains_Month, Properties.Resources.pageStatistics_AvgGains_Year },
      { Properties.Resources.pageStatistics_AvgPlayers_Hour, Properties.Resources.pageStatistics_AvgPlayers_Day, Properties.Resources.pageStatistics_AvgPlayers_Week, Properties.Resources.pageStatistics_AvgPlayers_Month, Properties.Resources.pageStatistics_AvgPlayers_Year},
      { Properties.Resources.pageStatistics_AvgDuration_Hour, Properties.Resources.pageStatistics_AvgDuration_Day, Properties.Resources.pageStatistics_AvgDuration_Week, Properties.Resources.pageStatistics_AvgDuration_Month, Properties.Resources.pageStatistics_AvgDuration_Year }
    };
    /// <summary>
    /// Without IsAvg the value shown is a range total, so one title fits every bucket size.
    /// </summary>
    public String GamesAvgTitle
    {
      get
      {
        if (!IsAvg)
        {
          return Properties.Resources.pageStatistics_AvgGames;
        }
        return AvgTitles[0, AvgTitleIdx];
      }
    }
    public String GainsAvgTitle
    {
      get
      {
        if (!IsAvg)
        {
          return Properties.Resources.pageStatistics_AvgGains;
        }
        return AvgTitles[1, AvgTitleIdx];
      }
    }
    public String PlayersAvgTitle
    {
      get
      {
        if (!IsAvg)
        {
          return Properties.Resources.pageStatistics_AvgPlayers;
        }
        return AvgTitles[2, AvgTitleIdx];
      }
    }
    public String DurationAvgTitle
    {
      get
      {
        if (!IsAvg)
        {
          return Properties.Resources.pageStatistics_AvgDuration;
        }
        return AvgTitles[3, AvgTitleIdx];
      }
    }




    /// <summary>
    /// Builds one aggregate subquery per period, glues them with UNION ALL and sends them as one
    /// SQL statement. The counts come back as doubles, one per period, in period order.
    /// </summary>
    protected async Task<Plot> PlotGamesCountAsync(IEnumerable<Tuple<DateTime, DateTime, String>> periods, Int32 startIdx, Int32 length)
    {
      try
      {
        List<String> Queries = new List<String>();
        Int32 i = 0;
        foreach (var period in periods)
        {
          var d1 = DatTimeEx.DateTimeToUnixTimestamp(period.Item1);
          var d2 = DatTimeEx.DateTimeToUnixTimestamp(period.Item2);
          // Each subquery is an aggregate without GROUP BY, so it yields exactly one row even for
          // an empty bucket. Idx keeps the rows matched to the periods. A game belongs to the
          // bucket whose half-open range [d1, d2) contains its start event time.
          var query = $" SELECT Count(*) as Cnt, {i} as Idx"
                    + $" FROM Games as g, Events as s WHERE g.GameStartedEventId = s.EventId"
                    + $"   AND s.{nameof(Event.Time)} >= {d1} AND s.{nameof(Event.Time)} < {d2}";
          Queries.Add(query);
          i++;
        }

        // ORDER BY Idx makes Values[i] belong to the i-th period, which the Skip and Take below
        // and the Titles rely on.
        var sql = "SELECT counts.Cnt FROM (" + String.Join(" UNION ALL ", Queries) + ") as counts ORDER BY counts.Idx";
        var t = await DatabaseContext.BeginTransactionAsyc(db => new Plot(db.Database.SqlQuery<Double>(sql).ToArray(), this.GamesStroke, "{0}"));

        // Only the in-range slice is totalled, so padding buckets shown for context do not affect
        // the figure. With IsAvg, for example, 30 games over 144 buckets gives about 0.21. An
        // empty slice gives 0.
        GamesAvg = t.Values.Skip(startIdx).Take(length).Sum();
        if (IsAvg)
        {
          var l = t.Values.Skip(startIdx).Take(length).Count();
          GamesAvg = l == 0 ? 0 : GamesAvg / l;
        }
        return t;
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }

    protected async Task<Plot> PlotGainsAsync(IEnumerable<Tuple<DateTime, DateTime, String>> periods, Int32 startIdx, Int32 length)
    {
      try
      {
        List<String> Queries = new List<String>();
        Int32 i = 0;
        foreach (var period in periods)
        {
          var d1 = DatTimeEx.DateTimeToUnixTimestamp(period.Item1);
          var d2 = DatTimeEx.DateTimeToUnixTimestamp(period.Item2);
          // Sums Game.Cost for the games started in the bucket. The format puts a sign on every
          // value, including "+0.00" for zero.
          var query = $" SELECT total(g.{nameof(Game.Cost)}) as Cnt, {i} as Idx"
                    + $" FROM Games as g, Events as s WHERE g.GameStartedEventId = s.EventId"
                    + $"   AND s.{nameof(Event.Time)} >= {d1} AND s.{nameof(Event.Time)} < {d2}";
          Queries.Add(query);
          i++;
        }

        var sql = "SELECT counts.Cnt FROM (" + String.Join(" UNION ALL ", Queries) + ") as counts ORDER BY counts.Idx";
        var t = await DatabaseContext.BeginTransactionAsyc(db => new Plot(db.Database.SqlQuery<Double>(sql).ToArray(), this.GainsStroke, "{0:+0.00;-0.00}"));

        GainsAvg = t.Values.Skip(startIdx).Take(length).Sum();
        if (IsAvg)
        {
          var l = t.Values.Skip(startIdx).Take(length).Count();
          GainsAvg = l == 0 ? 0 : GainsAvg / l;
        }
        return t;
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }

    protected async Task<Plot> PlotPlayersAsync(IEnumerable<Tuple<DateTime, DateTime, String>> periods, Int32 startIdx, Int32 length)
    {
      try
      {
        List<String> Queries = new List<String>();
        Int32 i = 0;
        foreach (var period in periods)
        {
          var d1 = DatTimeEx.DateTimeToUnixTimestamp(period.Item1);
          var d2 = DatTimeEx.DateTimeToUnixTimestamp(period.Item2);
          // Counts Player rows of the games started in the bucket. A game with three players adds
          // 3, and a game with no player rows adds nothing.
          var query = $" SELECT count(*) as Cnt, {i} as Idx"
                    + $" FROM Games as g, Events as s, Players as p WHERE g.GameStartedEventId = s.EventId"
                    + $"   AND s.{nameof(Event.Time)} >= {d1} AND s.{nameof(Event.Time)} < {d2}"
                    + $"   AND g.GameId = p.GameId";

          Queries.Add(query);
          i++;
        }

        var sql = "SELECT counts.Cnt FROM (" + String.Join(" UNION ALL ", Queries) + ") as counts ORDER BY counts.Idx";
        var t = await DatabaseContext.BeginTransactionAsyc(db => new Plot(db.Database.SqlQuery<Double>(sql).ToArray(), this.PlayersStroke, "{0}"));

        PlayersAvg = t.Values.Skip(startIdx).Take(length).Sum();
        if (IsAvg)
        {
          var l = t.Values.Skip(startIdx).Take(length).Count();
          PlayersAvg = l == 0 ? 0 : PlayersAvg / l;
        }
        return t;
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }

    protected async Task<Plot> PlotGamesDurationAsync(IEnumerable<Tuple<DateTime, DateTime, String>> periods, Int32 startIdx, Int32 length)
    {
      try
      {
        List<String> Queries = new List<String>();
        Int32 i = 0;
        foreach (var period in periods)
        {
          var d1 = DatTimeEx.DateTimeToUnixTimestamp(period.Item1);
          var d2 = DatTimeEx.DateTimeToUnixTimestamp(period.Item2);
          // Adds finish time minus start time in seconds. The join on GameFinishedEventId leaves
          // out games that have no finish event.
          var query = $" SELECT total(f.{nameof(Event.Time)} - s.{nameof(Event.Time)}) as Cnt, {i} as Idx"
                    + $" FROM Games as g, Events as s, Events as f WHERE g.GameStartedEventId = s.EventId"
                    + $"   AND s.{nameof(Event.Time)} >= {d1} AND s.{nameof(Event.Time)} < {d2}"
                    + $"   AND g.GameFinishedEventId = f.EventId";
          Queries.Add(query);
          i++;
        }

        var sql = "SELECT counts.Cnt FROM (" + String.Join(" UNION ALL ", Queries) + ") as counts ORDER BY counts.Idx";
        // Point labels truncate the seconds to Int32 and print them as a TimeSpan, so 3725 becomes
        // "01:02:05".
        var t = await DatabaseContext.BeginTransactionAsyc(db => new Plot(db.Database.SqlQuery<Double>(sql).ToArray(), this.GamesDurationStroke, (Double v) => new TimeSpan(0, 0, (Int32)v).ToString()));

        DurationAvg = TimeSpan.FromSeconds(t.Values.Skip(startIdx).Take(length).Sum());
        if (IsAvg)
        {
          var l = t.Values.Skip(startIdx).Take(length).Count();
          // The mean is truncated to whole seconds: 100 s over 3 buckets gives 33 s.
          DurationAvg = TimeSpan.FromSeconds(l == 0 ? 0 : (Int32)(DurationAvg.TotalSeconds / l));
        }
        return t;
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }

    /// <summary>
    /// Not async, so errors from Min and Max are thrown directly to the caller rather than stored
    /// in the task.
    /// </summary>
    protected Task<List<Game>> GetGamesAsync(IEnumerable<Tuple<DateTime, DateTime, String>> periods, Int32 startIdx, Int32 length)
    {
      try
      {
        // The time window runs from the first in-range bucket's start to the last one's end.
        // Length must be at least 1, because Min and Max of an empty sequence throw.
        long bT = periods.Skip(startIdx).Take(length).Min(p => DatTimeEx.DateTimeToUnixTimestamp(p.Item1));
        long eT = periods.Skip(startIdx).Take(length).Max(p => DatTimeEx.DateTimeToUnixTimestamp(p.Item2));
        // Uses the same half-open start-time rule as the plot queries, so the list matches the
        // counted games.
        return DatabaseContext.BeginTransactionAsyc(db => db.Games.Where(g => g.StartEvent.Time >= bT && g.StartEvent.Time < eT).ToList());
      }
      catch (Exception ex)
      {
        xLog.LogMethod(this);
        throw;
      }
    }
  }

}
