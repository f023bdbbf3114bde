/// <summary>
/// Deals the elements of an array in a random order without repeats (see Sequence).
/// </summary>
public class ElementSequence<T> {
	
	private T[] elements;
	private Sequence sequence;
	
	public ElementSequence(T[] elements) {
		this.elements = elements;
		sequence = new Sequence(elements.Length);
	}
	
	public T GetNext() {
		return elements[sequence.GetNext()];
	}
}
