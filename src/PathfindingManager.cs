using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
	/// <summary>
	/// A* for the bots over a grid laid on the camera's view: a cell is free unless a Ground or
	/// MovingPlatform collider overlaps it (tested when the search reaches it, so moving platforms
	/// are seen where they are). GetDirection then points at the next waypoint of the last path.
	/// </summary>
	public class PathfindingManager : MonoBehaviour
	{
		[SerializeField] private float cellSize = 0.5f;

		private List<Vector3> path = new List<Vector3>();

		public PathfindingStatus AStarGeneratePath(Vector3 from, Vector3 to)
		{
			path.Clear();
			Camera view = Camera.main;
			Vector3 origin = new Vector3(view.transform.position.x - view.orthographicSize * view.aspect, view.transform.position.y - view.orthographicSize, 0f);
			int width = (int)System.Math.Ceiling(2f * view.orthographicSize * view.aspect / cellSize);
			int height = (int)System.Math.Ceiling(2f * view.orthographicSize / cellSize);
			int start = CellOf(from, origin, width, height);
			int goal = CellOf(to, origin, width, height);

			Dictionary<int, bool> blocked = new Dictionary<int, bool>();
			Dictionary<int, float> cost = new Dictionary<int, float> { { start, 0f } };
			Dictionary<int, int> cameFrom = new Dictionary<int, int>();
			// Ordered by cost so far plus straight distance to the goal.
			PriorityQueue<int, float> open = new PriorityQueue<int, float>();
			open.Enqueue(start, Distance(start, goal, width));
			HashSet<int> closed = new HashSet<int>();

			while (open.Count > 0)
			{
				int current = open.Dequeue();
				if (!closed.Add(current))
				{
					continue;
				}
				if (current == goal)
				{
					for (int cell = goal; cell != start; cell = cameFrom[cell])
					{
						path.Insert(0, CellCenter(cell, origin, width));
					}
					path.Add(to);
					return PathfindingStatus.SUCCESS;
				}

				for (int dx = -1; dx <= 1; dx++)
				{
					for (int dy = -1; dy <= 1; dy++)
					{
						int x = current % width + dx;
						int y = current / width + dy;
						int next = y * width + x;
						if ((dx == 0 && dy == 0) || x < 0 || y < 0 || x >= width || y >= height || closed.Contains(next))
						{
							continue;
						}
						if (!blocked.ContainsKey(next))
						{
							blocked[next] = IsBlocked(CellCenter(next, origin, width));
						}
						if (blocked[next] && next != goal)
						{
							continue;
						}
						float newCost = cost[current] + Distance(current, next, width);
						if (!cost.ContainsKey(next) || newCost < cost[next])
						{
							cost[next] = newCost;
							cameFrom[next] = current;
							open.Enqueue(next, newCost + Distance(next, goal, width));
						}
					}
				}
			}
			return PathfindingStatus.FAILURE;
		}

		/// <summary>
		/// Toward the first waypoint of the last path not yet reached from here.
		/// </summary>
		public Vector3 GetDirection(Vector3 from)
		{
			while (path.Count > 1 && (path[0] - from).magnitude < cellSize)
			{
				path.RemoveAt(0);
			}
			return path.Count > 0 ? path[0] - from : Vector3.zero;
		}

		private bool IsBlocked(Vector3 center)
		{
			foreach (Collider2D collider in Physics2D.OverlapCircleAll(center, cellSize * 0.75f))
			{
				string layerName = LayerMask.LayerToName(collider.gameObject.layer);
				if (layerName == "Ground" || layerName == "MovingPlatform")
				{
					return true;
				}
			}
			return false;
		}

		private int CellOf(Vector3 position, Vector3 origin, int width, int height)
		{
			int x = System.Math.Clamp((int)System.Math.Floor((position.x - origin.x) / cellSize), 0, width - 1);
			int y = System.Math.Clamp((int)System.Math.Floor((position.y - origin.y) / cellSize), 0, height - 1);
			return y * width + x;
		}

		private Vector3 CellCenter(int cell, Vector3 origin, int width)
		{
			return origin + new Vector3((cell % width + 0.5f) * cellSize, (cell / width + 0.5f) * cellSize, 0f);
		}

		private float Distance(int a, int b, int width)
		{
			return new Vector2(a % width - b % width, a / width - b / width).magnitude * cellSize;
		}
	}
}
