// The start: builds the scene, shows it, then takes one typed command a line until the input ends.
public static class Program {
	public static void Main() {
		Scene scene = new Scene();
		System.Console.WriteLine(scene.View());
		for (string line = System.Console.ReadLine(); line != null; line = System.Console.ReadLine()) {
			System.Console.WriteLine(scene.Command(line));
		}
	}
}
