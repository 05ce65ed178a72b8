/*
 * Keeps a list of ranges sorted and non-overlapping, and offers set operations on it: union,
 * difference, intersection, containment and overlap tests. init sorts the input and folds
 * overlapping or touching neighbours into one range. Add(range) and Subtract(range) use
 * Lower_bound to find the spot and then edit the list in place. The queue-to-queue operations walk
 * both sorted lists with two indices in one merge pass, and they depend on both inputs keeping
 * that order. The _to variants append or write their result to a caller's list, while
 * Add(range_queue), Subtract(range_queue) and same swap the result into this queue. Most methods
 * return the internal list itself, not a copy.
 */
using System;
using System.Collections.Generic;

namespace calrivio.Common
{
    /// <summary>
    /// range队列, 一个range_queue中必定包含了多个Range
    /// </summary>
    public class range_queue
    {

        /// <summary>
        /// The ranges, kept in range's own sort order and disjoint by init, Add(range) and
        /// Subtract(range); every two-index walk below relies on that. Examples below write a range
        /// as [pos,end), with end = pos + length as the code computes it.
        /// </summary>
        private List<range> _range_q = new List<range>();

        public range_queue()
        {
        }

        /// <summary>
        /// r is stored as given, with no length check.
        /// </summary>
        public range_queue(range r)
        {
            _range_q.Add(r);
        }

        /// <summary>
        /// Replaces the contents with v_r, then sorts and merges so the list is ordered and
        /// disjoint. Example, with ranges ordered by start: [0,10),[10,15),[20,25) gives
        /// [0,15),[20,25).
        /// </summary>
        public void init(List<range> v_r)
        {
            _range_q.Clear();
            _range_q.AddRange(v_r);
            // Sorting first puts every range that could overlap a given one right after it, so one
            // pass over neighbours is enough.
            Sort(_range_q);
            int it1 = 0;
            // The bound is read again on each pass, because removals shrink the list.
            for (; it1 < _range_q.Count - 1; )
            {
                int next = it1;
                ++next;
                if (next == _range_q.Count)
                    break;

                // The test is strict, so a range that only touches the next one (end equal to the
                // next pos) is still merged.
                if (_range_q[it1].end() < _range_q[next].pos())
                {
                    ++it1;
                    continue;
                }

                // If next ends inside it1, it is only dropped; otherwise it1 is stretched to
                // next's end, e.g. [0,10) and [8,15) give length 15 - 0 = 15.
                if (_range_q[it1].end() < _range_q[next].end())
                    _range_q[it1].set_length(_range_q[next].end() - _range_q[it1].pos());

                // it1 is not advanced, so it is checked again against its new neighbour, and a
                // chain of overlaps folds into one range.
                _range_q.Remove(_range_q[next]);
            }
        }

        public range_queue(List<range> v_r)
        {
            init(v_r);
        }

        ~range_queue()
        {
        }

        /// <summary>
        /// Takes a copy of r_q's ranges, so a later change through either queue leaves the other
        /// as it was.
        /// </summary>
        public List<range> Assignment(range_queue r_q)
        {
            // Assigning a queue to itself leaves the list as it is.
            if (this != r_q)
            {
                var temp_queue = r_q.ranges();
                _range_q = temp_queue.ConvertAll(x => new range(x.pos(), x.length()));
            }
            return _range_q;
        }

        /// <summary>
        /// Replaces the contents with the single range r as given, with no length check.
        /// </summary>
        public List<range> Assignment(range r)
        {
            _range_q.Clear();
            _range_q.Add(r);
            return _range_q;
        }

        /// <summary>
        /// Same as init: the new contents are sorted and merged.
        /// </summary>
        public List<range> Assignment(List<range> v_r)
        {
            init(v_r);
            return _range_q;
        }

        /// <summary>
        /// Returns the live list, not a copy. A caller that changes it changes this queue, and the
        /// _to methods write their output through it.
        /// </summary>
        public List<range> ranges()
        {
            return _range_q;
        }

        /// <summary>
        /// range queue 减去 range
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public List<range> Subtract(range r)
        {
            // A negative length is reported and gives null. A zero length leaves the queue
            // unchanged and returns it.
            if (r.length() < 0)
            {
                Help_Update.ErrorLn("range_queue:operator - r.length()<=0");
                return null;
            }
            if (0 != r.length())
            {
                // `it` is the first range not before r; only the range before it can reach into r
                // from the left.
                var it = Lower_bound(_range_q, r);
                if (it != 0)
                {
                    // Example, with ranges ordered by start: the queue holds [0,20) and r is
                    // [5,10). it is 1 and 5 < 20, so the left range is cut to [0,5), and because
                    // 10 < 20 the piece [10,20) is inserted after it.
                    if (r.pos() < _range_q[it - 1].end())
                    {
                        ulong temp_end = _range_q[it - 1].end();
                        _range_q[it - 1].set_length(r.pos() - _range_q[it - 1].pos());

                        // The left range began exactly at r.pos, so nothing of it is left; it
                        // steps back so the insert below lands in the freed slot.
                        if (0 == _range_q[it - 1].length()) // 长度减少到0 则删除之
                        {
                            _range_q.RemoveAt(it - 1);
                            it--;
                        }
                        // The return is early because the left range reached past r, and the queue
                        // is disjoint, so no later range can start inside r.
                        if (r.end() < temp_end) //减法会产生被减Range分裂现象, 分裂产生一个新Range
                        {
                            _range_q.Insert(it, new range(r.end(), temp_end - r.end()));
                            return _range_q;
                        }
                    }
                }
                // Handles ranges that start inside r. A range wholly covered is removed and the
                // next one shifts into slot it. A range reaching past r is cut to start at r.end,
                // and the loop ends on the next pass because later ranges start after it.
                for (; it != _range_q.Count && _range_q[it].pos() < r.end(); )
                {
                    if (_range_q[it].end() <= r.end())
                    {
                        _range_q.RemoveAt(it);
                    }
                    else
                    {
                        // The length is taken from the old end before pos moves, since end depends
                        // on pos. Example: [8,12) with r.end 10 gives length 12 - 10 = 2, then pos
                        // 10, so [10,12).
                        _range_q[it].set_length(_range_q[it].end() - r.end());
                        _range_q[it].set_pos(r.end());
                        ++it;
                    }
                }
            }
            return _range_q;
        }

        /// <summary>
        /// 添加一个Range， 用来维持Ranges属性:已排序， 不重叠
        /// </summary>
        /// <param name="r"></param> 要添加的Range
        /// <returns></returns>
        public List<range> Add(range r)
        {
            // Same input rules as Subtract(range): a negative length gives null and a zero length
            // changes nothing.
            if (r.length() < 0)
            {
                Help_Update.ErrorLn("range_queue : operator +  r.length()<0");
                return null;
            }
            if (0 != r.length())
            {
                var it = Lower_bound(_range_q, r);
                // temp_pos and temp_end grow to the bounds of the merged range that replaces r and
                // everything it joins.
                ulong temp_pos = r.pos();
                ulong temp_end = r.end();
                if (it != 0)
                {
                    // Example, with ranges ordered by start: the queue is [0,5),[7,10),[20,25) and
                    // r is [4,8). The left range [0,5) reaches r and ends before 8, so temp_pos
                    // becomes 0 and it is removed. In the loop, [7,10) overlaps, so temp_end
                    // becomes 10 and it is removed. [20,25) starts after 8 and stops the loop.
                    // [0,10) is inserted.
                    if (r.pos() <= _range_q[it - 1].end())   //与上一个Range有交集或者挨着他.
                    {
                        if (r.end() <= _range_q[it - 1].end())
                        {
                            return _range_q;  //上一个Range完全包含 r; 返回
                        }
                        // it moves onto the left range before removing it. The range that was at
                        // it then shifts into this slot, so the loop below starts from it.
                        it--;
                        temp_pos = _range_q[it].pos();
                        _range_q.RemoveAt(it);
                        it = it--;       //被包含的Range左移
                    }
                }
                if (it < 0) // 如果r的位置为0, 并且只有一个Range, 则it会一直为-1 , 下面的循环导致崩溃
                {
                    it = 0;
                }
                // Ranges to the right that r overlaps or touches are absorbed; after each removal
                // the next one moves into slot it.
                for (; it != _range_q.Count && _range_q[it].pos() <= r.end(); )
                {
                    if (_range_q[it].end() <= r.end())
                    {
                        _range_q.RemoveAt(it);	// 被包含的Range移除
                    }
                    else
                    {
                        // This range overlaps r and reaches past it, so the merged range ends
                        // where this one ended. The next range starts after that end, which is
                        // past r.end, so the loop then stops.
                        temp_end = _range_q[it].end();
                        _range_q.RemoveAt(it);
                    }
                }
                // One range, covering r and every range it absorbed, goes into the slot where they
                // stood, which keeps the order.
                _range_q.Insert(it, new range(temp_pos, temp_end - temp_pos));
            }

            return _range_q;
        }

        /// <summary>
        /// Appends each range at the end as given; unlike Add(range) it neither sorts nor merges,
        /// so the order and disjointness hold afterwards only if the caller supplies matching
        /// ranges.
        /// </summary>
        public List<range> Add(List<range> v_r)
        {
            for (int i = 0; i < v_r.Count; ++i)
            {
                _range_q.Add(v_r[i]);
            }
            return _range_q;
        }


        /// <summary>
        /// Removes, for each given range, the first element that List.Remove finds equal to it;
        /// ranges that only overlap stay as they are.
        /// </summary>
        public List<range> Subtract(List<range> v_r)
        {
            for (int i = 0; i < v_r.Count; ++i)
            {
                _range_q.Remove(v_r[i]);
            }
            return _range_q;
        }

        /// <summary>
        /// Exchanges contents through Swap, so both list objects stay in place and only their
        /// elements move.
        /// </summary>
        public void swap(range_queue other)
        {
            Swap(_range_q, other.ranges());
        }

        /// <summary>
        /// Appends the union of this queue and r_q to result, without clearing it first, and leaves
        /// both inputs' lists unchanged. The disjoint tests are strict, so touching ranges are
        /// joined. is_start marks an open merged run that began at temp_pos. The run is closed by
        /// the first range on either side found to lie wholly before the other side's current
        /// range.
        /// </summary>
        public List<range> add_to(range_queue r_q, List<range> result)
        {
            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = r_q.ranges().Count;
            bool is_start = false;
            ulong temp_pos = 0;

            while (it1 != endIT1 && it2 != endIT2)
            {
                // This range ends before r_q's current one begins: it either closes the open run
                // at its end or is added as it is.
                if (_range_q[it1].end() < r_q.ranges()[it2].pos())
                {
                    if (is_start)
                    {
                        result.Add(new range(temp_pos, _range_q[it1].end() - temp_pos));
                        is_start = false;
                    }
                    else
                    {
                        result.Add(_range_q[it1]);
                    }
                    it1++;
                }
                else if (r_q.ranges()[it2].end() < _range_q[it1].pos())
                {
                    if (is_start)
                    {
                        result.Add(new range(temp_pos, r_q.ranges()[it2].end() - temp_pos));
                        is_start = false;
                    }
                    else
                    {
                        result.Add(r_q.ranges()[it2]);
                    }
                    it2++;
                }
                else
                {
                    // A new run opens at the smaller of the two starts.
                    if (!is_start)
                    {
                        if (_range_q[it1].pos() < r_q.ranges()[it2].pos())
                            temp_pos = _range_q[it1].pos();
                        else
                            temp_pos = r_q.ranges()[it2].pos();
                        is_start = true;
                    }
                    // Advance the range that ends first, since the other one may still overlap
                    // later ranges from the opposite list. Example: this [0,10),[30,40) and r_q
                    // [5,20). The run opens at 0 and it1 moves to [30,40). r_q's [5,20) then lies
                    // before it, so [0,20) is added, and the trailing loop adds [30,40).
                    if (_range_q[it1].end() < r_q.ranges()[it2].end())
                    {
                        it1++;
                    }
                    else
                    {
                        it2++;
                    }
                }
            }

            // Only one side can have ranges left. The first of them closes a run still open, and
            // the rest are copied.
            while (it1 != endIT1)
            {
                if (is_start)
                {
                    result.Add(new range(temp_pos, _range_q[it1].end() - temp_pos));
                    is_start = false;
                }
                else
                {
                    result.Add(_range_q[it1]);
                }
                it1++;
            }

            while (it2 != endIT2)
            {
                if (is_start)
                {
                    result.Add(new range(temp_pos, r_q.ranges()[it2].end() - temp_pos));
                    is_start = false;
                }
                else
                {
                    result.Add(r_q.ranges()[it2]);
                }
                it2++;
            }
            return _range_q;
        }

        /// <summary>
        /// Writes into result's live list, adding to whatever it already holds.
        /// </summary>
        public List<range> add_to(range_queue r_q, range_queue result)
        {
            add_to(r_q, result.ranges());
            return _range_q;
        }


        /// <summary>
        /// Computes the union twice: once through add_to into temp_queue as a check, and once by a
        /// merge that stretches the surviving range in place. The result is swapped into this
        /// queue.
        /// </summary>
        public List<range> Add(range_queue r_q)
        {
            // write to temp_queue;
            range_queue temp_queue = new range_queue();
            add_to(r_q, temp_queue);

            // clear, write to this
            List<range> new_q = new List<range>();
            // A copy is taken because start and length are changed on other_vec[it2] below; its
            // elements are new range objects, so r_q's ranges stay as they were.
            List<range> other_vec = r_q.ranges().ConvertAll(x => new range(x.pos(), x.length()));

            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = other_vec.Count;

            while (it1 != endIT1 && it2 != endIT2)
            {
                if (_range_q[it1].end() < other_vec[it2].pos())
                {
                    new_q.Add(_range_q[it1]);
                    it1++;
                }
                else if (other_vec[it2].end() < _range_q[it1].pos())
                {
                    new_q.Add(other_vec[it2]);
                    it2++;
                }
                else
                {
                    // The range that ends first is dropped. If it started earlier, the other
                    // range's start is pulled back to it, so the survivor covers both. Example:
                    // this [0,10) and other [5,20): since 10 < 20 and 0 < 5, other becomes [0,20)
                    // and it1 moves on.
                    if (_range_q[it1].end() < other_vec[it2].end())
                    {
                        if (_range_q[it1].pos() < other_vec[it2].pos())
                        {
                            // The length is set from the current end before pos moves, so the end
                            // stays the same.
                            other_vec[it2].set_length(other_vec[it2].end() - _range_q[it1].pos());
                            other_vec[it2].set_pos(_range_q[it1].pos());
                        }
                        it1++;
                    }
                    else
                    {
                        if (other_vec[it2].pos() < _range_q[it1].pos())
                        {
                            // Here elements of this queue's own list are stretched in place before
                            // the swap.
                            _range_q[it1].set_length(_range_q[it1].end() - other_vec[it2].pos());
                            _range_q[it1].set_pos(other_vec[it2].pos());
                        }
                        it2++;
                    }
                }
            }

            while (it1 != endIT1)
            {
                new_q.Add(_range_q[it1]);
                it1++;
            }

            while (it2 != endIT2)
            {
                new_q.Add(other_vec[it2]);
                it2++;
            }

            Swap(_range_q, new_q);
            // The swap has already happened, so on a mismatch this queue holds new_q's result even
            // though null is returned.
            if (!is_equal(temp_queue))
            {
                Help_Update.ErrorLn("range_queue operator +: queue.is_equal(temp_queue)==false");
                return null;
            }
            return _range_q;
        }

        /// <summary>
        /// Appends this queue minus r_q to result, without clearing it first. The disjoint tests
        /// use &lt;=, so a range that only touches a subtrahend is kept whole. is_start with
        /// temp_pos marks that the current range of this queue continues after a subtrahend that
        /// ended inside it. Example: this [0,20) and r_q [5,8),[12,15) give [0,5),[8,12),[15,20).
        /// </summary>
        public List<range> sub_to(range_queue r_q, List<range> result)
        {

            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = r_q.ranges().Count;
            bool is_start = false;
            ulong temp_pos = 0;

            while (it1 != endIT1 && it2 != endIT2)
            {
                if (_range_q[it1].end() <= r_q.ranges()[it2].pos())
                {
                    if (is_start)
                    {
                        result.Add(new range(temp_pos, _range_q[it1].end() - temp_pos));
                        is_start = false;
                    }
                    else
                        result.Add(_range_q[it1]);
                    it1++;
                }
                else if (r_q.ranges()[it2].end() <= _range_q[it1].pos())
                {
                    it2++;
                }
                else
                {
                    // Adds the part of the current range, or of its pending tail, that lies before
                    // r_q's range, if it has one.
                    if (is_start)
                    {
                        if (temp_pos < r_q.ranges()[it2].pos())
                            result.Add(new range(temp_pos, r_q.ranges()[it2].pos() - temp_pos));
                    }
                    else
                    {
                        if (_range_q[it1].pos() < r_q.ranges()[it2].pos())
                            result.Add(new range(_range_q[it1].pos(), r_q.ranges()[it2].pos() - _range_q[it1].pos()));
                    }
                    // If this range ends inside the subtrahend, nothing of it remains. Otherwise
                    // its tail from the subtrahend's end stays pending for the next subtrahend.
                    if (_range_q[it1].end() <= r_q.ranges()[it2].end())
                    {
                        is_start = false;
                        it1++;
                    }
                    else
                    {
                        is_start = true;
                        temp_pos = r_q.ranges()[it2].end();
                        it2++;
                    }
                }
            }

            // Leftover r_q ranges cannot remove anything, so only this queue's leftovers are
            // copied, the first closing any pending tail.
            while (it1 != endIT1)
            {
                if (is_start)
                {
                    result.Add(new range(temp_pos, _range_q[it1].end() - temp_pos));
                    is_start = false;
                }
                else
                    result.Add(_range_q[it1]);
                it1++;
            }
            return _range_q;
        }

        public List<range> sub_to(range_queue r_q, range_queue result)
        {
            sub_to(r_q, result.ranges());
            return _range_q;
        }

        /// <summary>
        /// Same difference as sub_to, but a range that reaches past a subtrahend is cut in place to
        /// its tail, so no pending flag is needed. The result is swapped into this queue and
        /// checked against sub_to's output.
        /// </summary>
        public List<range> Subtract(range_queue r_q)
        {
            range_queue temp_queue = new range_queue();
            sub_to(r_q, temp_queue);
            // write to this
            List<range> new_q = new List<range>();
            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = r_q.ranges().Count;
            while (it1 != endIT1 && it2 != endIT2)
            {
                if (_range_q[it1].end() <= r_q.ranges()[it2].pos())
                {
                    new_q.Add(_range_q[it1]);
                    it1++;
                }
                else if (r_q.ranges()[it2].end() <= _range_q[it1].pos())
                {
                    it2++;
                }
                else
                {
                    if (_range_q[it1].pos() < r_q.ranges()[it2].pos())
                        new_q.Add(new range(_range_q[it1].pos(), r_q.ranges()[it2].pos() - _range_q[it1].pos()));
                    if (_range_q[it1].end() <= r_q.ranges()[it2].end())
                    {
                        it1++;
                    }
                    else
                    {
                        // The length is set from the old end before pos moves to the subtrahend's
                        // end. Example: [0,20) minus [5,8) keeps [0,5) and leaves this range as
                        // [8,20).
                        _range_q[it1].set_length(_range_q[it1].end() - r_q.ranges()[it2].end());
                        _range_q[it1].set_pos(r_q.ranges()[it2].end());
                        it2++;
                    }
                }
            }

            while (it1 != endIT1)
            {
                new_q.Add(_range_q[it1]);
                it1++;
            }

            Swap(_range_q, new_q);
            // As in Add(range_queue), the swap has already happened when a mismatch gives null.
            if (!is_equal(temp_queue))
            {
                Help_Update.ErrorLn("range_queue operator -: queue.is_equal(temp_queue)==false");
                return null;
            }
            return _range_q;
        }

        /// <summary>
        /// Returns one range from the first start to the last end, gaps included; an empty queue
        /// gives (0,0). Example: [2,5),[10,14) gives pos 2 and length 14 - 2 = 12.
        /// </summary>
        public range bound()
        {
            if (0 != _range_q.Count)
                return new range(_range_q[0].pos(), _range_q[_range_q.Count - 1].end() - _range_q[0].pos());
            else
                return new range((ulong)0, 0);
        }

        /// <summary>
        /// Returns the longest range. The test is strict, so the first of equal lengths wins. With
        /// no range longer than 0 the fresh (0,0) range is returned.
        /// </summary>
        public range max_size()
        {
            range temp_r = new range(0, 0);
            for (int i = 0; i < _range_q.Count; i++)
            {
                if (temp_r.length() < _range_q[i].length())
                {
                    temp_r = _range_q[i];
                }
            }
            return temp_r;
        }

        /// <summary>
        /// Returns the shortest range, the first of equal lengths. The start value has length
        /// range.nlength, so it is returned unless some range is shorter.
        /// </summary>
        public range min_size()
        {
            range temp_r = new range(0, range.nlength);
            for (int i = 0; i < _range_q.Count; i++)
            {
                if (temp_r.length() > _range_q[i].length())
                {
                    temp_r = _range_q[i];
                }
            }
            return temp_r;
        }

        // this queue and q queue find the same ranges
        // write the same ranges to out_q ranges
        public List<range> same_to(range_queue q, range_queue result)
        {
            same_to(q, result.ranges());
            return _range_q;
        }

        /// <summary>
        /// Clears result and fills it with the intersection of this queue and q. The tests use
        /// &gt;=, so touching ranges give no piece. Each overlapping pair gives the piece from the
        /// later start to the earlier end, and the range that ends first is advanced. Example: this
        /// [0,10) and q [5,20) give [5,10).
        /// </summary>
        public List<range> same_to(range_queue q, List<range> result)
        {
            result.Clear();

            // temp_r is worked on in every pass; result gets a copy of it each time.
            range temp_r = new range(0, 0);

            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = q.ranges().Count;

            while (it1 != endIT1 && it2 != endIT2)
            {
                if (_range_q[it1].pos() >= q.ranges()[it2].end())
                {
                    ++it2;
                    continue;
                }
                if (q.ranges()[it2].pos() >= _range_q[it1].end())
                {
                    ++it1;
                    continue;
                }

                if (_range_q[it1].pos() > q.ranges()[it2].pos())
                    temp_r.set_pos(_range_q[it1].pos());
                else
                    temp_r.set_pos(q.ranges()[it2].pos());

                if (_range_q[it1].end() > q.ranges()[it2].end())
                {
                    temp_r.set_length(q.ranges()[it2].end() - temp_r.pos());
                    ++it2;
                }
                else
                {
                    temp_r.set_length(_range_q[it1].end() - temp_r.pos());
                    ++it1;
                }
                result.Add(new range(temp_r.pos(), temp_r.length()));
            }
            return _range_q;
        }

        public List<range> same_to(range_queue q, uint min_len, range_queue result)
        {
            same_to(q, min_len, result.ranges());
            return _range_q;
        }

        /// <summary>
        /// Like same_to without min_len, but every q range shorter than min_len is skipped. Only
        /// q's ranges are filtered, so a piece can still be shorter than min_len. Example: with
        /// min_len 4, q's [3,6), of length 3, meets nothing.
        /// </summary>
        public List<range> same_to(range_queue q, uint min_len, List<range> result)
        {
            result.Clear();
            range temp_r = new range(0, 0);
            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = q.ranges().Count;

            while (it1 != endIT1 && it2 != endIT2)
            {
                if (q.ranges()[it2].length() < min_len)
                {
                    ++it2;
                    continue;
                }

                if (_range_q[it1].pos() >= q.ranges()[it2].end())
                {
                    ++it2;
                    continue;
                }
                if (q.ranges()[it2].pos() >= _range_q[it1].end())
                {
                    ++it1;
                    continue;
                }

                if (_range_q[it1].pos() > q.ranges()[it2].pos())
                    temp_r.set_pos(_range_q[it1].pos());
                else
                    temp_r.set_pos(q.ranges()[it2].pos());

                if (_range_q[it1].end() > q.ranges()[it2].end())
                {
                    temp_r.set_length(q.ranges()[it2].end() - temp_r.pos());
                    ++it2;
                }
                else
                {
                    temp_r.set_length(_range_q[it1].end() - temp_r.pos());
                    ++it1;
                }
                result.Add(new range(temp_r.pos(), temp_r.length()));
            }

            return _range_q;
        }

        /// <summary>
        /// Replaces this queue's contents with its intersection with q.
        /// </summary>
        public List<range> same(range_queue q)
        {
            List<range> same_q = new List<range>();
            same_to(q, same_q);
            Swap(_range_q, same_q);

            return _range_q;
        }

        /// <summary>
        /// Clears result and fills it with the parts of this queue inside r. Example: queue
        /// [0,4),[6,12) and r [3,8) give [3,4) and [6,8).
        /// </summary>
        public List<range> same_to(range r, List<range> result)
        {
            result.Clear();
            range temp_r = new range(0, 0);
            int it = Lower_bound(_range_q, r);
            // The range before the insertion point can start before r and still reach into it, so
            // the scan starts one earlier.
            if (it != 0)
                --it;
            int endIT = _range_q.Count;
            // check r of inner this_queue ranges
            for (; it != endIT; ++it)
            {
                if (_range_q[it].pos() >= r.end())
                {
                    break;
                }
                if (r.pos() >= _range_q[it].end())
                {
                    continue;
                }

                if (_range_q[it].pos() > r.pos())
                    temp_r.set_pos(_range_q[it].pos());
                else
                    temp_r.set_pos(r.pos());
                // This range reaches past r, so no later range can overlap r and the scan stops.
                if (_range_q[it].end() > r.end())
                {
                    temp_r.set_length(r.end() - temp_r.pos());
                    result.Add(new range(temp_r.pos(), temp_r.length()));
                    break;
                }
                else
                {
                    temp_r.set_length(_range_q[it].end() - temp_r.pos());
                    result.Add(new range(temp_r.pos(), temp_r.length()));
                }
            }
            return _range_q;
        }

        /// <summary>
        /// Replaces this queue's contents with its parts inside r.
        /// </summary>
        public List<range> same(range r)
        {
            List<range> same_q = new List<range>();
            same_to(r, same_q);
            Swap(_range_q, same_q);
            return _range_q;
        }

        public List<range> same_to(range r, range_queue result)
        {
            same_to(r, result.ranges());
            return _range_q;
        }

        /// <summary>
        /// Writes the first overlap of r with this queue into the caller's result and returns true.
        /// On false, result is not touched.
        /// </summary>
        public bool first_same_to(range r, range result)
        {

            int it = Lower_bound(_range_q, r);
            if (it != 0)
            {
                --it;
            }
            int endIT = _range_q.Count;

            for (; it != endIT; ++it)
            {
                if (_range_q[it].pos() >= r.end())
                {
                    return false;
                }
                if (r.pos() >= _range_q[it].end())
                {
                    continue;
                }

                // r & queue_it 有交集
                if (_range_q[it].pos() > r.pos())
                {
                    result.set_pos(_range_q[it].pos());
                }
                else
                {
                    result.set_pos(r.pos());
                }

                if (_range_q[it].end() > r.end())
                {
                    result.set_length(r.end() - result.pos());
                }
                else
                {
                    result.set_length(_range_q[it].end() - result.pos());
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// In one pass this fills sub_q with this minus r_q and same_q with this intersected with
        /// r_q; both outputs are cleared first.
        /// </summary>
        public void sub_same_to(
   range_queue r_q,			//the second range queue to cacul
    range_queue sub_q, range_queue same_q)
        {
            range temp_r = new range(0, 0);
            ulong temp_pos = 0;
            bool is_start = false;
            var sub_queue = sub_q.ranges();
            var same_queue = same_q.ranges();

            sub_queue.Clear();
            same_queue.Clear();

            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = r_q.ranges().Count;

            while (it1 != endIT1 && it2 != endIT2)
            {
                if (_range_q[it1].end() <= r_q.ranges()[it2].pos())
                {
                    if (is_start)
                    {
                        sub_queue.Add(new range(temp_pos, _range_q[it1].end() - temp_pos));
                        is_start = false;
                    }
                    else
                    {
                        sub_queue.Add(_range_q[it1]);
                    }
                    it1++;
                }
                else if (r_q.ranges()[it2].end() <= _range_q[it1].pos())
                {
                    it2++;
                }
                else
                {
                    // A tail of this range is pending from an earlier subtrahend. The gap between
                    // it and r_q's range goes to the difference, and the intersection starts at
                    // the later of the two starts.
                    if (is_start)
                    {
                        if (temp_pos < r_q.ranges()[it2].pos())
                        {
                            sub_queue.Add(new range(temp_pos, r_q.ranges()[it2].pos() - temp_pos));
                        }
                        if (_range_q[it1].pos() < r_q.ranges()[it2].pos())
                        {
                            temp_r.set_pos(r_q.ranges()[it2].pos());
                        }
                        else
                        {
                            temp_r.set_pos(_range_q[it1].pos());
                        }
                    }
                    else
                    {
                        if (_range_q[it1].pos() < r_q.ranges()[it2].pos())
                        {
                            sub_queue.Add(new range(_range_q[it1].pos(), r_q.ranges()[it2].pos() - _range_q[it1].pos()));
                            temp_r.set_pos(r_q.ranges()[it2].pos());
                        }
                        else
                        {
                            temp_r.set_pos(_range_q[it1].pos());
                        }
                    }

                    // If this range ends inside r_q's range, the intersection piece ends with it.
                    // Otherwise the piece ends at r_q's end and the tail after it stays pending
                    // for the difference.
                    if (_range_q[it1].end() <= r_q.ranges()[it2].end())
                    {
                        is_start = false;
                        temp_r.set_length(_range_q[it1].end() - temp_r.pos());

                        it1++;
                    }
                    else
                    {
                        is_start = true;
                        temp_pos = r_q.ranges()[it2].end();
                        temp_r.set_length(r_q.ranges()[it2].end() - temp_r.pos());

                        it2++;
                    }
                    // Each overlap step adds exactly one piece to the intersection.
                    same_queue.Add(new range(temp_r.pos(), temp_r.length()));
                }
            }

            // Leftover r_q ranges add to neither output.
            while (it1 != endIT1)
            {
                if (is_start)
                {
                    sub_queue.Add(new range(temp_pos, _range_q[it1].end() - temp_pos));
                    is_start = false;
                }
                else
                    sub_queue.Add(_range_q[it1]);
                it1++;
            }
        }

        /// <summary>
        /// In one pass fills add_q with the union of this queue and r_q, built as in add_to, and
        /// new_q with the parts of r_q that lie outside this queue; both outputs are cleared first.
        /// is_start_new with new_pos marks an r_q range whose tail after a range of this queue is
        /// still pending. Example: this [0,10) and r_q [5,20) give add [0,20) and new [10,20).
        /// </summary>
        public void add_new_to(
            range_queue r_q,			//the second range queue to cacul
                range_queue add_q, range_queue new_q)
        {
            bool is_start_add = false;
            bool is_start_new = false;
            ulong add_pos = 0;
            ulong new_pos = 0;
            var add_queue = add_q.ranges();
            var new_queue = new_q.ranges();

            add_queue.Clear();
            new_queue.Clear();

            int it1 = 0;
            int endIT1 = _range_q.Count;
            int it2 = 0;
            int endIT2 = r_q.ranges().Count;

            while (it1 != endIT1 && it2 != endIT2)
            {
                if (_range_q[it1].end() < r_q.ranges()[it2].pos())
                {
                    if (is_start_add)
                    {
                        add_queue.Add(new range(add_pos, _range_q[it1].end() - add_pos));
                        is_start_add = false;
                    }
                    else
                    {
                        add_queue.Add(_range_q[it1]);
                    }
                    it1++;
                }
                else if (r_q.ranges()[it2].end() < _range_q[it1].pos())
                {
                    // This r_q range lies before the current range of this queue, so it counts for
                    // both outputs, closing any open run or pending tail.
                    if (is_start_add)
                    {
                        add_queue.Add(new range(add_pos, r_q.ranges()[it2].end() - add_pos));
                        is_start_add = false;
                    }
                    else
                    {
                        add_queue.Add(r_q.ranges()[it2]);
                    }

                    if (is_start_new)
                    {
                        new_queue.Add(new range(new_pos, r_q.ranges()[it2].end() - new_pos));
                        is_start_new = false;
                    }
                    else
                    {
                        new_queue.Add(r_q.ranges()[it2]);
                    }
                    it2++;
                }
                else
                {
                    if (!is_start_add)
                    {
                        if (_range_q[it1].pos() < r_q.ranges()[it2].pos())
                        {
                            add_pos = _range_q[it1].pos();
                        }
                        else
                        {
                            add_pos = r_q.ranges()[it2].pos();
                        }
                        is_start_add = true;
                    }

                    // The part of r_q's range, or of its pending tail, before this range's start
                    // is new.
                    if (is_start_new)
                    {
                        if (new_pos < _range_q[it1].pos())
                        {
                            new_queue.Add(new range(new_pos, _range_q[it1].pos() - new_pos));
                        }
                    }
                    else
                    {
                        if (r_q.ranges()[it2].pos() < _range_q[it1].pos())
                        {
                            new_queue.Add(new range(r_q.ranges()[it2].pos(), _range_q[it1].pos() - r_q.ranges()[it2].pos()));
                        }
                    }

                    // If this range ends inside r_q's range, the rest of r_q's range from this
                    // range's end stays pending. Otherwise r_q's range is fully covered from here
                    // on.
                    if (_range_q[it1].end() < r_q.ranges()[it2].end())
                    {
                        is_start_new = true;
                        new_pos = _range_q[it1].end();
                        ++it1;
                    }
                    else
                    {
                        is_start_new = false;
                        ++it2;
                    }
                }
            }

            while (it1 != endIT1)
            {
                if (is_start_add)
                {
                    add_queue.Add(new range(add_pos, _range_q[it1].end() - add_pos));
                    is_start_add = false;
                }
                else
                {
                    add_queue.Add(_range_q[it1]);
                }
                it1++;
            }

            // Leftover r_q ranges overlap nothing in this queue, so they go to both outputs.
            while (it2 != endIT2)
            {
                if (is_start_add)
                {
                    add_queue.Add(new range(add_pos, r_q.ranges()[it2].end() - add_pos));
                    is_start_add = false;
                }
                else
                {
                    add_queue.Add(r_q.ranges()[it2]);
                }

                if (is_start_new)
                {
                    new_queue.Add(new range(new_pos, r_q.ranges()[it2].end() - new_pos));
                    is_start_new = false;
                }
                else
                {
                    new_queue.Add(r_q.ranges()[it2]);
                }

                it2++;
            }
        }

        /// <summary>
        /// Sums the lengths of all ranges. The queue is disjoint, so this is the covered amount;
        /// e.g. [0,5),[10,12) gives 5 + 2 = 7.
        /// </summary>
        public ulong all_range_length()
        {
            ulong temp_len = (ulong)0;
            for (int i = 0; i < _range_q.Count; i++)
            {
                temp_len += _range_q[i].length();
            }
            return temp_len;
        }

        /// <summary>
        /// Checks only the range before the insertion point and the one at it. In a disjoint queue
        /// any later range that overlaps r means the one at the insertion point does too. Touching
        /// does not count: with [0,5) and r [5,8) the result is false.
        /// </summary>
        public bool is_range_relevant(range r)
        {
            int it = Lower_bound(_range_q, r);
            if (it != 0 && _range_q[it - 1].end() > r.pos())
                return true;
            else if (it != _range_q.Count && _range_q[it].pos() < r.end())
                return true;
            return false;
        }

        /// <summary>
        /// True when r lies inside one range: either the left neighbour reaches r's end, or the
        /// range at the insertion point starts at r.pos and reaches r's end.
        /// </summary>
        public bool is_inner_range(range r)
        {
            int it = Lower_bound(_range_q, r);
            if (it != 0 && _range_q[it - 1].end() >= r.end())
                return true;
            else if (it != _range_q.Count && _range_q[it].end() >= r.end() && _range_q[it].pos() == r.pos())
                return true;
            return false;
        }

        public void clear()
        {
            _range_q.Clear();
        }

        /// <summary>
        /// Equal when both are empty, or when the counts match and each pair at the same index
        /// passes range's == operator.
        /// </summary>
        public bool is_equal(range_queue q)
        {
            var this_queue = q.ranges();
            if (this_queue.Count == 0 && _range_q.Count == 0)
                return true;
            else if (this_queue.Count != _range_q.Count)
                return false;
            else
            {
                int it1 = 0;
                while (it1 < this_queue.Count)
                {
                    if (this_queue[it1] == _range_q[it1]) { }
                    else
                        return false;
                    it1++;
                }
                return true;
            }
        }

        /// <summary>
        /// Writes each range as "(n)[pos,length,end)" with a one-based n, joined by CRLF with none
        /// after the last; e.g. "(1)[0,5,5)".
        /// </summary>
        public void to_string(ref string result)
        {
            string temp = string.Empty;
            result = string.Empty;
            for (int i = 0; i < _range_q.Count; ++i)
            {
                result += string.Format("({0})[{1},{2},{3}){4}", i + 1, _range_q[i].pos(), _range_q[i].length(),
                    _range_q[i].end(), i < _range_q.Count - 1 ? "\r\n" : "");
            }
        }

        /// <summary>
        /// Gives "[pos,length]" items joined by commas, e.g. "[0,5],[10,2]".
        /// </summary>
        public string to_string()
        {
            string temp = string.Empty;
            string result = string.Empty;
            for (int i = 0; i < _range_q.Count; ++i)
            {
                result += string.Format("[{0},{1}]{2}", _range_q[i].pos(), _range_q[i].length(),
                    i < _range_q.Count - 1 ? "," : "");
            }
            return result;
        }

        /// <summary>
        /// Same items as the ref overload, each followed by a space, on one line.
        /// </summary>
        public string to_string_line()
        {
            string temp = string.Empty;
            string result = string.Empty;
            for (int i = 0; i < _range_q.Count; ++i)
            {
                result += string.Format("({0})[{1}, {2}, {3}) ", i + 1, _range_q[i].pos(), _range_q[i].length(),
                    _range_q[i].end());
            }
            return result;
        }


        /// <summary>
        /// True when every range of obj lies inside a range of this queue; an empty obj gives true.
        /// Ranges of this queue that end at or before obj's current range are skipped. An obj range
        /// that ends at or before the current range's start has no range to lie in, so the result
        /// is false. If this queue runs out first, the result is also false.
        /// </summary>
        public bool is_contain(range_queue obj)
        {
            int it = 0;
            int endIT = _range_q.Count;
            int other_it = 0;
            int other_endIT = obj.ranges().Count;

            while (it != endIT && other_it != other_endIT)
            {
                if (_range_q[it].end() <= obj.ranges()[other_it].pos())
                {
                    ++it;
                    continue;
                }

                if (obj.ranges()[other_it].end() <= _range_q[it].pos())
                {
                    return false;
                }
                if (!_range_q[it].is_contain(obj.ranges()[other_it]))
                    return false;
                ++other_it;
            }
            if (other_it == other_endIT)
                return true;
            else return false;
        }

        // 判断this range queue 是否包含了%obj的所有range, 返回包含的最大的那个range
        public bool is_contain(range_queue obj, range r)
        {
            int it = 0;
            int endIT = _range_q.Count;
            int other_it = 0;
            int other_endIT = obj.ranges().Count;
            // r is the caller's object: it is reset, then set to the largest contained range.
            r.set(0, 0);

            while (it != endIT && other_it != other_endIT)
            {
                if (_range_q[it].end() <= obj.ranges()[other_it].pos())
                {
                    ++it;
                    continue;
                }

                if (obj.ranges()[other_it].end() <= _range_q[it].pos())
                {
                    return false;
                }
                if (!_range_q[it].is_contain(obj.ranges()[other_it]))
                    return false;
                else
                {
                    // The strict test keeps the first of equal lengths. On a false result r may
                    // already hold a range found before the failure.
                    if (obj.ranges()[other_it].length() > r.length())
                        r.set(obj.ranges()[other_it].pos(), obj.ranges()[other_it].length());
                }
                ++other_it;
            }
            if (other_it == other_endIT)
                return true;
            else return false;
        }

        /// <summary>
        /// True at the first pair of overlapping ranges; touching ranges and an empty queue on
        /// either side give false.
        /// </summary>
        public bool is_relevant(range_queue obj)
        {
            int it = 0;
            int endIT = _range_q.Count;
            int other_it = 0;
            int other_endIT = obj.ranges().Count;

            while (it != endIT && other_it != other_endIT)
            {
                if (_range_q[it].end() <= obj.ranges()[other_it].pos())
                {
                    ++it;
                    continue;
                }

                if (obj.ranges()[other_it].end() <= _range_q[it].pos())
                {
                    ++other_it;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds offset_value to every start, e.g. [0,5) with 10 becomes [10,15).
        /// </summary>
        public void inc_offset(ulong offset_value)
        {
            if (_range_q.Count > 0 && offset_value != 0)
            {
                int it = 0;
                for (; it < _range_q.Count; ++it)
                {
                    // The check comes before each addition. On a range that would pass
                    // ulong.MaxValue it reports and stops, and the ranges before it stay shifted.
                    if (ulong.MaxValue - offset_value < _range_q[it].pos())
                    {
                        Help_Update.ErrorLn("range_queue:inc_offset  _UI64_MAX-offset_value < it.pos()");
                        return;
                    }
                    _range_q[it].set_pos(_range_q[it].pos() + offset_value);
                }
            }
        }

        public void dec_offset(ulong offset_value)
        {
            if (_range_q.Count > 0 && offset_value != 0)
            {
                int it = 0;
                for (; it < _range_q.Count; ++it)
                {
                    // A start below offset_value stops the loop with a warning, and the ranges
                    // before it stay shifted.
                    if (_range_q[it].pos() < offset_value)
                    {
                        Help_Update.WarningLn("range_queue:dec_offset it.pos() < offset_value ");
                        return;
                    }
                    _range_q[it].set_pos(_range_q[it].pos() - offset_value);
                }
            }
        }

        /// <summary>
        /// Exchange sort with range's &gt; operator; it compares every pair, so the cost grows with
        /// the square of the count.
        /// </summary>
        public static void Sort(List<range> v_r)
        {
            for (int i = 0; i < v_r.Count - 1; ++i)
            {
                for (int j = i + 1; j < v_r.Count; ++j)
                {
                    if (v_r[i] > v_r[j])
                    {
                        range temp = v_r[i];
                        v_r[i] = v_r[j];
                        v_r[j] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Exchanges the contents of the two lists, not the list objects. A list obtained earlier
        /// from ranges() therefore still belongs to its queue and shows the new contents. A null
        /// argument leaves both as they are.
        /// </summary>
        public static void Swap(List<range> v_r1, List<range> v_r2)
        {
            if (v_r1 == null || v_r2 == null)
                return;
            List<range> temp = new List<range>(v_r2);
            v_r2.Clear();
            v_r2.AddRange(v_r1);
            v_r1.Clear();
            v_r1.AddRange(temp);
        }

        /// <summary>
        /// Binary search for the first element not less than r: the index of an equal element, or
        /// else the point where r would be inserted to keep the list sorted.
        /// </summary>
        public static int Lower_bound(List<range> v_r, range r)
        {
            int first = 0;
            int last = v_r.Count - 1;
            int mid = 0;
            // An empty list skips the loop and gives 0.
            while (first <= last)
            {
                mid = (first + last) / 2;
                // Example, with ranges ordered by start: for starts 0, 10, 20 and r starting at
                // 15, first ends at 2, which is the insert point.
                if (r > v_r[mid])
                {
                    first = mid + 1;
                }
                else if (r < v_r[mid])
                {
                    last = mid - 1;
                }
                else
                {
                    return mid;
                }
            }
            return first;
        }

    }
}
