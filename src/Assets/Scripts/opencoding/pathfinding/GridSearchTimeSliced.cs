/*
 * Runs an A* search over a grid of nCols by nRows cells; without a goal the heuristic is 0 and the
 * search grows by path cost alone. The constructor seeds the start cell with cost 0 in a binary
 * heap of open cells; each cycleOnce pops the best cell not yet closed, asks cellCheck whether to
 * finish there, skip its neighbours or go on, then asks neighbourCheck about each of the eight
 * neighbours and pushes those whose cost improved. Costs, parents and the closed set are keyed by
 * the cell index y*nCols+x, and getCells walks the parents back once the state is found.
 */
using System.Collections.Generic;

// a cell per cycle, so that a search can spread over several updates
public class GridSearchTimeSliced
{
	/// <summary>
	/// incomplete until cycleOnce finishes; after that the state does not change and further cycles
	/// return it unchanged.
	/// </summary>
	public enum State
	{
		incomplete,
		found,
		notFound
	}

	/// <summary>
	/// tid_found ends the search at the cell, tid_do_nothing closes it without expanding its
	/// neighbours, and any other result lets it expand.
	/// </summary>
	public delegate SearchTerminationResults CellCheck(Point cell);

	// tid_found at a neighbour ends the search at the current cell
	public delegate SearchTerminationResults NeighbourCheck(Point from, Point to, bool corner);

	/// <summary>
	/// Multiplies the step cost into a cell; null means a factor of 1.
	/// </summary>
	public delegate int CellCostMultiplier(Point cell);

	/// <summary>
	/// 10 for a side step and 14 for a diagonal one, so that a diagonal costs about √2 side steps
	/// in whole numbers.
	/// </summary>
	private const int SIDE_COST = 10;
	private const int CORNER_COST = 14;

	/// <summary>
	/// The first four offsets are side neighbours and the last four diagonals, which is what the
	/// corner test i &gt;= 4 depends on.
	/// </summary>
	private static readonly int[] NEIGHBOUR_X = { 1, 0, -1, 0, 1, -1, -1, 1 };
	private static readonly int[] NEIGHBOUR_Y = { 0, 1, 0, -1, 1, 1, -1, -1 };

	/// <summary>
	/// priority is cost plus heuristic; order is a running push count that breaks ties.
	/// </summary>
	private struct OpenCell
	{
		public int priority;
		public int order;
		public int indx;
	}

	private int _nCols;
	private int _nRows;
	private Point _start;
	private bool _hasGoal;
	private Point _goal;
	private CellCheck _cellCheck;
	private NeighbourCheck _neighbourCheck;
	private CellCostMultiplier _costMultiplier;

	/// <summary>
	/// Best cost found so far per cell index; a cell can be pushed more than once, and only its
	/// cheapest entry matters.
	/// </summary>
	private Dictionary<int, int> _costs = new Dictionary<int, int>();
	private Dictionary<int, int> _parents = new Dictionary<int, int>();
	/// <summary>
	/// Cells already expanded; entries popped for them again are skipped.
	/// </summary>
	private HashSet<int> _closed = new HashSet<int>();
	private List<OpenCell> _open = new List<OpenCell>();
	private int _openOrder;
	private State _state;
	private Point _end;

	public GridSearchTimeSliced(Grid grid, Point start, bool hasGoal, Point goal, CellCheck cellCheck, NeighbourCheck neighbourCheck, CellCostMultiplier costMultiplier)
	{
		_nCols = grid.nCols;
		_nRows = grid.nRows;
		_start = start;
		_hasGoal = hasGoal;
		_goal = goal;
		_cellCheck = cellCheck;
		_neighbourCheck = neighbourCheck;
		_costMultiplier = costMultiplier;
		_state = State.incomplete;

		int startIndx = toIndx(start);
		_costs[startIndx] = 0;
		// The start cell is pushed but not closed; it gets its checks on the first cycle.
		push(startIndx, heuristic(start));
	}

	public State getState()
	{
		return _state;
	}

	public State cycleOnce()
	{
		if (_state != State.incomplete)
		{
			return _state;
		}

		int indx = -1;
		// Stale heap entries of closed cells are thrown away until an open cell turns up; an empty
		// heap leaves indx at -1.
		while (_open.Count > 0)
		{
			indx = pop();
			if (!_closed.Contains(indx))
			{
				break;
			}
			indx = -1;
		}
		if (indx == -1)
		{
			// No open cell is left, so no cell can still satisfy the checks.
			_state = State.notFound;
			return _state;
		}

		_closed.Add(indx);
		Point cell = toCell(indx);

		SearchTerminationResults result = _cellCheck(cell);
		if (result == SearchTerminationResults.tid_found)
		{
			return finish(cell);
		}
		// The cell stays closed with no neighbours pushed, which makes it a dead end for the
		// search.
		if (result == SearchTerminationResults.tid_do_nothing)
		{
			return _state;
		}

		int cost = _costs[indx];
		for (int i = 0; i < NEIGHBOUR_X.Length; i++)
		{
			Point next = new Point(cell.x + NEIGHBOUR_X[i], cell.y + NEIGHBOUR_Y[i]);
			if (!next.x.validCell(next.y, _nCols, _nRows))
			{
				continue;
			}
			int nextIndx = toIndx(next);
			// Closed cells are skipped before neighbourCheck, so the delegate is not asked about
			// them again.
			if (_closed.Contains(nextIndx))
			{
				continue;
			}

			bool corner = i >= 4;
			SearchTerminationResults nextResult = _neighbourCheck(cell, next, corner);
			if (nextResult == SearchTerminationResults.tid_found)
			{
				return finish(cell);
			}
			if (nextResult == SearchTerminationResults.tid_do_nothing)
			{
				continue;
			}

			// Step cost times the multiplier of the cell entered. From a cost of 20, a diagonal
			// into a cell with multiplier 10 gives 20 + 14*10 = 160.
			int nextCost = cost + (corner ? CORNER_COST : SIDE_COST) * (_costMultiplier != null ? _costMultiplier(next) : 1);
			int oldCost;
			// A neighbour is recorded when it is new or reached more cheaply; the older heap entry
			// stays and is dropped on pop once the cell is closed.
			if (!_costs.TryGetValue(nextIndx, out oldCost) || nextCost < oldCost)
			{
				_costs[nextIndx] = nextCost;
				_parents[nextIndx] = indx;
				push(nextIndx, nextCost + heuristic(next));
			}
		}
		return _state;
	}

	public List<Point> getCells()
	{
		List<Point> cells = new List<Point>();
		// Anything but a finished successful search yields an empty list.
		if (_state != State.found)
		{
			return cells;
		}

		int indx = toIndx(_end);
		int startIndx = toIndx(_start);
		cells.Add(_end);
		// Parents are followed from the end cell back to the start; if the end is the start, the
		// list holds that one cell.
		while (indx != startIndx)
		{
			indx = _parents[indx];
			cells.Add(toCell(indx));
		}
		// The walk collects cells from end to start, so reversing puts the start first.
		cells.Reverse();
		return cells;
	}

	private State finish(Point end)
	{
		_end = end;
		_state = State.found;
		return _state;
	}

	private int heuristic(Point cell)
	{
		if (!_hasGoal)
		{
			return 0;
		}
		// Octile distance: the shorter axis is covered diagonally and the rest by side steps, so
		// dx 3 and dy 1 give 1*14 + 2*10 = 34.
		int dx = cell.x > _goal.x ? cell.x - _goal.x : _goal.x - cell.x;
		int dy = cell.y > _goal.y ? cell.y - _goal.y : _goal.y - cell.y;
		int min = dx < dy ? dx : dy;
		int max = dx < dy ? dy : dx;
		return min * CORNER_COST + (max - min) * SIDE_COST;
	}

	private int toIndx(Point cell)
	{
		// Row-major index; with 40 columns, cell (5,2) is index 85.
		return cell.y * _nCols + cell.x;
	}

	private Point toCell(int indx)
	{
		return indx.indxToCell(_nCols);
	}

	#region open cells (binary heap by priority, then by order of arrival)
	private bool isBefore(OpenCell a, OpenCell b)
	{
		// Lower priority comes first, and equal priorities come out in push order, so the same
		// inputs always expand cells in the same order.
		return a.priority < b.priority || (a.priority == b.priority && a.order < b.order);
	}

	private void push(int indx, int priority)
	{
		OpenCell openCell = new OpenCell();
		openCell.priority = priority;
		openCell.order = _openOrder++;
		openCell.indx = indx;
		_open.Add(openCell);

		// Sift-up: the parent of slot i is (i-1)/2, so slot 5 is compared with slot 2 and swapped
		// while it should come first.
		int i = _open.Count - 1;
		while (i > 0)
		{
			int parent = (i - 1) / 2;
			if (!isBefore(_open[i], _open[parent]))
			{
				break;
			}
			swap(i, parent);
			i = parent;
		}
	}

	private int pop()
	{
		// Callers pop only while the heap has entries; the last entry moves to the root and sinks
		// to its place.
		int indx = _open[0].indx;
		int last = _open.Count - 1;
		_open[0] = _open[last];
		_open.RemoveAt(last);

		int i = 0;
		int count = _open.Count;
		while (true)
		{
			int left = i * 2 + 1;
			int right = left + 1;
			int first = i;
			if (left < count && isBefore(_open[left], _open[first]))
			{
				first = left;
			}
			if (right < count && isBefore(_open[right], _open[first]))
			{
				first = right;
			}
			if (first == i)
			{
				break;
			}
			swap(i, first);
			i = first;
		}
		return indx;
	}

	private void swap(int a, int b)
	{
		OpenCell temp = _open[a];
		_open[a] = _open[b];
		_open[b] = temp;
	}
	#endregion
}
