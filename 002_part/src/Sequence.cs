using UnityEngine;

/// <summary>
/// Deals the numbers 0 to count-1 in a random order without repeats: each number comes once per
/// round, and a new round never starts with the number the last one ended on.
/// </summary>
public class Sequence {
	
	private int[] order;
	private int next;
	private int last = -1;
	
	public Sequence(int count) {
		order = new int[count];
		for(int i = 0; i < count; i++) {
			order[i] = i;
		}
		next = count;
	}
	
	public int GetNext() {
		if(next >= order.Length) {
			Shuffle();
			// Swapping the first number to the back keeps the same number from coming twice in a row.
			if(order.Length > 1 && order[0] == last) {
				order[0] = order[order.Length - 1];
				order[order.Length - 1] = last;
			}
			next = 0;
		}
		last = order[next++];
		return last;
	}
	
	private void Shuffle() {
		for(int i = order.Length - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			int tmp = order[i];
			order[i] = order[j];
			order[j] = tmp;
		}
	}
}
