/*
 * Combines runway surplus, distance and airline count into a weighted aggregate; scores compare by
 * aggregate first, and the nearer distance wins a tie.
 */
using System;

namespace FenviRex
{
    public class Score : IComparable<Score>
    {
        private readonly int _distance;
        private readonly int _aggScore;
        private readonly int _rwyScore;
        private readonly int _alScore;
        private readonly int _dstScore;

        internal Score(int airlines, int rwyDelta, int distance, int max)
        {
            _rwyScore = Math.Min(50, rwyDelta / 250);
            // This turns negative when distance exceeds max, e.g. (250 - 400) / 10 = -15.
            _dstScore = Math.Min(50, (max - distance) / 10);
            _alScore = Math.Min(40, airlines * 10);
            // Integer arithmetic throughout. Example: rwyDelta 5000 gives 20, distance 50 with max
            // 250 gives 20, and airlines 5 gives 40, so the aggregate is (180 + 120 + 200) / 20 =
            // 25.
            _aggScore = (_rwyScore * 9 + _dstScore * 6 + _alScore * 5) / 20;
            _distance = distance;
        }

        public override string ToString()
        {
            return string.Format("RWY:{0},DST:{1},AL:{2},AGG:{3},DIST:{4}m", _rwyScore, _dstScore, _alScore, _aggScore, _distance);
        }

        #region IComparable<Score> Members

        public int CompareTo(Score s2)
        {
            var res = _aggScore.CompareTo(s2._aggScore);
            if (res != 0)
                return res;
            // Negated so that the smaller distance compares as the greater, better Score.
            return _distance.CompareTo(s2._distance)*-1;
        }

        #endregion
    }
}
