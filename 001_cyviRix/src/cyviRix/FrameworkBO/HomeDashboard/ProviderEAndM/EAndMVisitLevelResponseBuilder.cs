/*
 * Turns per-provider E and M visit level counts into the dashboard's bar and pie chart data. Build
 * makes the bar chart first, with one series per provider and points for levels one to five. It
 * then makes the pie chart, with one slice per level holding the total across all providers. Both
 * charts draw colors from the one injected color selector, and each chart resets it first, so bar
 * series and pie slices each start from the first color whatever the call order.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM;
using AppService.Core.Models.HomeDashboard.ProviderEAndM;

namespace cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM
{
    public class EAndMVisitLevelResponseBuilder : IEAndMVisitLevelResponseBuilder
    {
        private readonly IEAndMColorSelector _eAndMColorSelector;
        public EAndMVisitLevelResponseBuilder(IEAndMColorSelector eAndMColorSelector)
        {
            _eAndMColorSelector = eAndMColorSelector;
        }
        public ProviderEAndMDto Build(List<HdVisitEAndMLevelDto> levels)
        {
            return new ProviderEAndMDto
            {
                BarChartDetails = CreateBarChartDetails(levels),
                PieChartDetails = CreatePieChartDetails(levels)
            };
        }

        private EAndMBarChartDetailDto CreateBarChartDetails(List<HdVisitEAndMLevelDto> levels)
        {
            // With more than fourteen providers, series colors repeat because the selector cycles.
            _eAndMColorSelector.Reset();
            EAndMBarChartDetailDto result = new EAndMBarChartDetailDto();

            List<EAndMBarChartDto> detailsList = new List<EAndMBarChartDto>();
            foreach (HdVisitEAndMLevelDto level in levels)
            {
                EAndMBarChartDto listItem = new EAndMBarChartDto
                {
                    Name = level.Provider,
                    Id = level.ProviderId,
                    Color = _eAndMColorSelector.NextColor,
                };
                listItem.Points = CreateBarChartPoints(level);
                
                detailsList.Add(listItem);
            }
            result.Details = detailsList;
            return result;
        }

        /// <summary>
        /// Points follow level order 1 to 5, so bar x values line up with the pie slice labels.
        /// </summary>
        private List<KeyValuePair<int, int>> CreateBarChartPoints(HdVisitEAndMLevelDto level)
        {
            var points = new List<KeyValuePair<int, int>>();
            AddPoint(points, 1, level.Level1);
            AddPoint(points, 2, level.Level2);
            AddPoint(points, 3, level.Level3);
            AddPoint(points, 4, level.Level4);
            AddPoint(points, 5, level.Level5);
            return points;
        }

        /// <summary>
        /// Levels with no count are skipped rather than plotted as zero, while x stays the level
        /// number; e.g. Level1 = 4, Level2 null and Level3 = 2 give points (1,4) and (3,2).
        /// </summary>
        private void AddPoint(List<KeyValuePair<int, int>> points, int x, int? y)
        {
            if (!y.HasValue)
            {
                return;
            }

            points.Add(new KeyValuePair<int, int>(x, y.Value));
        }
        
        private EAndMPieChartDetailDto CreatePieChartDetails(List<HdVisitEAndMLevelDto> levels)
        {
            _eAndMColorSelector.Reset();
            var pieChartLevels = SumLevels(levels);

            return CreatePieChartDtosForEachLevel(pieChartLevels);
        }

        /// <summary>
        /// Null levels add nothing to the totals, so a level missing for every provider sums to
        /// zero; e.g. Level1 values 3, null and 5 total 8.
        /// </summary>
        private static PieChartLevels SumLevels(List<HdVisitEAndMLevelDto> levels)
        {
            var pieChartLevels = new PieChartLevels();

            foreach (var level in levels)
            {
                if (level.Level1.HasValue)
                {
                    pieChartLevels.Level1 += level.Level1.GetValueOrDefault();
                }

                if (level.Level2.HasValue)
                {
                    pieChartLevels.Level2 += level.Level2.GetValueOrDefault();
                }

                if (level.Level3.HasValue)
                {
                    pieChartLevels.Level3 += level.Level3.GetValueOrDefault();
                }

                if (level.Level4.HasValue)
                {
                    pieChartLevels.Level4 += level.Level4.GetValueOrDefault();
                }

                if (level.Level5.HasValue)
                {
                    pieChartLevels.Level5 += level.Level5.GetValueOrDefault();
                }
            }

            return pieChartLevels;
        }

        /// <summary>
        /// Always yields five slices in level order, even for zero totals; after the Reset in
        /// CreatePieChartDetails, levels 1 to 5 take the first five colors in the cycle.
        /// </summary>
        private EAndMPieChartDetailDto CreatePieChartDtosForEachLevel(PieChartLevels pieChartLevels)
        {
            EAndMPieChartDetailDto result = new EAndMPieChartDetailDto();
            var list = new List<EAndMPieChartDto>
            {
                new EAndMPieChartDto { Value = pieChartLevels.Level1, Color = _eAndMColorSelector.NextColor, Label = "1" },
                new EAndMPieChartDto { Value = pieChartLevels.Level2, Color = _eAndMColorSelector.NextColor, Label = "2" },
                new EAndMPieChartDto { Value = pieChartLevels.Level3, Color = _eAndMColorSelector.NextColor, Label = "3" },
                new EAndMPieChartDto { Value = pieChartLevels.Level4, Color = _eAndMColorSelector.NextColor, Label = "4" },
                new EAndMPieChartDto { Value = pieChartLevels.Level5, Color = _eAndMColorSelector.NextColor, Label = "5" }
            };
            result.Details = list;
            return result;
        }

        /// <summary>
        /// Mutable per-level totals used only while summing; each starts at zero.
        /// </summary>
        private class PieChartLevels
        {
            public int Level1 { get; set; }
            public int Level2 { get; set; }
            public int Level3 { get; set; }
            public int Level4 { get; set; }
            public int Level5 { get; set; }
        }
    }
}
