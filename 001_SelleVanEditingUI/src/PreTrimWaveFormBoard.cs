/*
 * Draws a waveform split into sub-boards of SUBBOARDWIDTH points each, and passes a pre-trim range
 * down to those sub-boards as offsets local to each one. Changing PreTrimStart or PreTrimEnd calls
 * StartDraw. DrawWave then walks the sub-boards covering drawStart to drawStart + drawDuration,
 * sets each board's trim offsets, fills boards lacking data with their slice of wavePoints, and
 * queues a background repaint. Once DetectWholeBoardDrawFinished reports completion, the point
 * lists are released at idle priority and DistroyFetcher is called. A false IsWaveEnabled makes
 * both Verify and DrawWave return early.
 */
namespace SelleVan.EditingUI
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Threading;
  using SelleVan.Editing;

  public class PreTrimWaveFormBoard : WaveFormBoard
  {
    /// <summary>
    /// Offsets of the trim start and end inside their own sub-boards, written by CalcBoards.
    /// </summary>
    private int TrimStart;
    private int TrimEnd;

    #region DependencyProperty

    public static readonly DependencyProperty IsWaveEnabledProperty =
        DependencyProperty.Register("IsWaveEnabled", typeof(bool), typeof(PreTrimWaveFormBoard), new UIPropertyMetadata(true));

    /// <summary>
    /// Wave Enabled.
    /// </summary>
    public bool IsWaveEnabled
    {
      get { return (bool)GetValue(IsWaveEnabledProperty); }
      set { SetValue(IsWaveEnabledProperty, value); }
    }

    public static readonly DependencyProperty PreTrimStartProperty =
      DependencyProperty.Register("PreTrimStart", typeof(int), typeof(WaveFormBoard), new UIPropertyMetadata(0, new PropertyChangedCallback(OnStartChanged)));

    /// <summary>
    /// PreTrim marker start.
    /// </summary>
    public int PreTrimStart
    {
      get { return (int)GetValue(PreTrimStartProperty); }
      set { SetValue(PreTrimStartProperty, value); }
    }

    /// <summary>
    /// Redraws the whole board so that DrawWave recomputes every visible sub-board's trim offsets.
    /// </summary>
    private static void OnStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var waveFormBoard = d as WaveFormBoard;
      if (waveFormBoard != null)
      {
        waveFormBoard.StartDraw();
      }
    }

    public static readonly DependencyProperty PreTrimEndProperty =
      DependencyProperty.Register("PreTrimEnd", typeof(int), typeof(PreTrimWaveFormBoard), new UIPropertyMetadata(0, new PropertyChangedCallback(OnEndChanged)));

    /// <summary>
    /// PreTrim marker end.
    /// </summary>
    public int PreTrimEnd
    {
      get { return (int)GetValue(PreTrimEndProperty); }
      set { SetValue(PreTrimEndProperty, value); }
    }

    private static void OnEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var waveFormBoard = d as WaveFormBoard;
      if (waveFormBoard != null)
      {
        waveFormBoard.StartDraw();
      }
    }
    #endregion

    /// <summary>
    /// A disabled wave fails verification whatever the base checks would say.
    /// </summary>
    protected override bool Verify()
    {
      if (IsWaveEnabled == false)
      {
        return false;
      }
      return base.Verify();
    }

    /// <summary>
    /// Lists the sub-board indices spanned by the trim range and stores the start and end offsets
    /// within their boards. With SUBBOARDWIDTH 100, start 250 and end 430: boardCount = 4 - 2 = 2,
    /// indices [2, 3, 4], TrimStart 50, TrimEnd 30. Returns null when the end precedes the start.
    /// </summary>
    private int[] CalcBoards()
    {
      if (PreTrimEnd < PreTrimStart)
      {
        return null;
      }

      int boardCount = PreTrimEnd / SUBBOARDWIDTH - PreTrimStart / SUBBOARDWIDTH;
      int[] boardIndex = new int[boardCount + 1];
      if (boardCount >= 0)
      {
        boardIndex[0] = PreTrimStart / SUBBOARDWIDTH;
        TrimStart = PreTrimStart % SUBBOARDWIDTH; // remain

        for (int i = 1; i <= boardCount; i++)
        {
          boardIndex[i] = boardIndex[i - 1] + 1;
        }

        TrimEnd = PreTrimEnd % SUBBOARDWIDTH;
      }
      return boardIndex;
    }

    /// <summary>
    /// Right edge, in scroll coordinates, up to which drawing is needed: the board's left edge
    /// inside ScrollContainer plus its width, capped at two viewport widths past the scroll offset.
    /// TransformToVisual throws InvalidOperationException when the two elements share no visual
    /// ancestor, and that case yields 0.
    /// </summary>
    protected override double GetDrawEndContainer()
    {
      double scroll = ScrollContainer.HorizontalOffset;
      double start;
      try
      {
        start = TransformToVisual(ScrollContainer).Transform(new Point(0.0, 0.0)).X + scroll;
      }
      catch (System.InvalidOperationException)
      {
        return 0.0;
      }
      return Math.Min(start + ActualWidth, scroll + 2 * ScrollContainer.ViewportWidth);
    }

    #region wave
    protected override void DrawWave()
    {
      if (IsWaveEnabled == false)
      {
        return;
      }

      CalcBoards();
      int startClip = PreTrimStart / SUBBOARDWIDTH;
      int startIndex = GetSubBoardStartIndexFrom(drawStart);
      // count is the sub-board's position within this pass and selects the wavePoints slice, so
      // wavePoints[0] lines up with the first sub-board drawn here.
      int count = 0;
      while (startIndex <= GetSubBoardEndIndexFrom(drawStart + drawDuration))
      {
        if (startIndex >= subBoardContainer.Children.Count)
        {
          break;
        }
        var subBoard = (SubWaveFormBoard)subBoardContainer.Children[startIndex];

        // Only the sub-board holding the in point gets a start offset; the others are reset to
        // zero.
        if (startIndex == startClip)
        {
          subBoard.PreTrimStart = PreTrimStart % SUBBOARDWIDTH;
        }
        else
        {
          subBoard.PreTrimStart = 0;
        }

        subBoard.PreTrimEnd = GetPreTrimEndPos(startIndex);

        if (subBoard.IsDataIntact == false)
        {
          List<WaveRange> waveform = new List<WaveRange>();
          // Copies at most SUBBOARDWIDTH points, stops at completedCount and skips indices past
          // wavePoints.Length.
          for (int i = 0; i < SUBBOARDWIDTH && i + count * SUBBOARDWIDTH < completedCount; i++)
          {
            if (i + count * SUBBOARDWIDTH < wavePoints.Length)
            {
              waveform.Add(wavePoints[i + count * SUBBOARDWIDTH]);
            }
          }

          subBoard.WavePoints = waveform;
          Dispatcher.BeginInvoke(
              new Action(() =>
              {
               // The sub-board may have left the container before this queued callback runs.
               if (subBoardContainer.Children.Contains(subBoard) == false)
               {
                 return;
               }
                subBoard.InvalidateVisual();
              }),
              DispatcherPriority.Background,
              null);
        }

        startIndex++;
        count++;

      }

      if (DetectWholeBoardDrawFinished())
      {
        this.Dispatcher.BeginInvoke(
        new Action(() =>
        {
          foreach (SubWaveFormBoard board in subBoardContainer.Children)
          {
            board.WavePoints = null;
          }
        }),
        DispatcherPriority.ApplicationIdle,
        null);

        DistroyFetcher();
      }
    }
    #endregion

    /// <summary>
    /// Returns the trim end local to sub-board index: 0 before the start's board, the full width
    /// once the end lies at or past the board's right edge, otherwise the end minus the board's
    /// left edge. With width 100 and end 430, index 3 gives 100 and index 4 gives 30.
    /// </summary>
    private int GetPreTrimEndPos(int index)
    {


      if (PreTrimStart / SUBBOARDWIDTH <= index)
      {
        int end = SUBBOARDWIDTH * (index + 1);
        int start = SUBBOARDWIDTH * index;
        if (PreTrimEnd > end)
        {
          return SUBBOARDWIDTH;
        }
        else
        {
          return PreTrimEnd - start;
        }
      }

      return 0;
    }
  }
}
