/*
 * Drives a fill dialog: one slider sets how much of the board to fill, and one slider per state
 * sets that state's share of the filled part. SetOptionVal keeps the per-state shares summing to
 * at most 1 by pulling back the slider just moved. Labels show each share both of the filled part
 * and of the whole board. Fill scales the shares by the total and passes them to CAManager.Fill.
 * Close re-enables camera drawing and destroys the parent object. PopulateFillMenu must run first,
 * and it finds labels, sliders and buttons by fixed child indices.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillMenu : MonoBehaviour {

	public GameObject fillOptionPrefab;

	CAManager manager;

	GameObject[] options;
	float totalPercent;
	float[] percents;
	string[] names;

	Text totalText;
	Text amountUnusedText;

	public void PopulateFillMenu(CAManager manager) {
		this.manager = manager;

		// Must come first: it assigns the text fields and totalPercent that the next two calls
		// use.
		SetupTotalPercent();
		SetUnusedPercentLabel(1.0f);
		SetupStatePercents();

		transform.parent.GetChild(0).GetComponent<Button>().onClick.AddListener(() => Close());
		transform.GetChild(3).GetChild(0).GetComponent<Button>().onClick.AddListener(() => Fill());
		transform.GetChild(3).GetChild(1).GetComponent<Button>().onClick.AddListener(() => Close());
	}

	public void Fill() {

		for (int i = 0; i < options.Length; i++) {
			// Scales in place. With a total of 0.5 and shares {0.4, 0.6}, Fill passes {0.2, 0.3}.
			percents[i] = percents[i] * totalPercent;
		}
		manager.Fill(percents);

		Close();
	}

	public void Close() {
        Camera.main.GetComponent<CameraScript>().DrawAllowed = true;
        Destroy(transform.parent.gameObject);
    }

	void SetupTotalPercent() {
		amountUnusedText = transform.GetChild(2).GetComponent<Text>();
		totalText = transform.GetChild(0).GetChild(0).GetComponent<Text>();

		totalPercent = 1;
		SetTotalPercent(totalPercent);

		Slider s = transform.GetChild(0).GetChild(1).GetComponentInChildren<Slider>();
		s.value = totalPercent;

		s.onValueChanged.AddListener(TotalPercentChanged);
	}

	void SetTotalPercent(float val) {
		totalPercent = val;
		totalText.text = "Total " + TruncatePercent(val*100, 1) + "% of Board to Fill";
	}

	public void TotalPercentChanged(float f) {
		SetTotalPercent(f);
		// Each option's "% total" text depends on totalPercent, so all labels are rebuilt.
		for (int i = 0; i < options.Length; i++) {
			SetOptionVal(i, options[i].transform.GetComponentInChildren<Slider>().value);
		}
	}

	void SetupStatePercents() {
		Transform content = transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0);

		Color[] colors = manager.Colors;
		names = manager.Names;

		options = new GameObject[colors.Length];
		percents = new float[colors.Length];

		for (int i = 0; i < options.Length; i++) {
			options[i] = Instantiate(fillOptionPrefab, content);
			SetOptionColor(i, colors[i]);
			SetOptionVal(i, 0);

			// A fresh local per pass gives each listener its own index; the loop variable alone is
			// shared by every lambda.
			int index = i;
			options[i].GetComponentInChildren<Slider>().onValueChanged.AddListener((float f) => {  PercentChanged(index); });
		}
	}

	void SetOptionColor(int i, Color c) {
		Transform t = options[i].transform.GetChild(1).GetChild(0).GetChild(2).GetChild(0);
		t.GetComponent<Image>().color = c;
		options[i].transform.GetChild(0).GetComponent<Text>().color = c;
	}

	void SetOptionVal(int i, float f) {

		// The share is read from the slider itself.
		percents[i] = options[i].transform.GetComponentInChildren<Slider>().value;

		float newSum = PercentSum();
		if (newSum > 1.0f) {
			float delta = newSum - 1.0f;
			// Example: if the other shares sum to 0.7 and this slider moves to 0.5, delta is 0.2
			// and the slider is set back to 0.3. That assignment raises onValueChanged again, and
			// the second pass sums to 1 and changes nothing.
			percents[i] = percents[i] - delta;
			options[i].transform.GetComponentInChildren<Slider>().value = percents[i];
		}

		float percentOfUnused = percents[i]*100;
		float percentOfTotal = percents[i] * totalPercent * 100;
		options[i].GetComponentInChildren<Text>().text = string.Format("{0}% {1}({2}% total) ",
			TruncatePercent(percentOfUnused, 1), names[i], TruncatePercent(percentOfTotal, 1));
		SetUnusedPercentLabel(1.0f - PercentSum());
	}

	public void PercentChanged(int i) {
		SetOptionVal(i, options[i].transform.GetComponentInChildren<Slider>().value);
	}

	void SetUnusedPercentLabel(float unused) {
		amountUnusedText.text = string.Format("{0}% Unused({1}% total)", TruncatePercent(unused* 100, 1), TruncatePercent(unused* totalPercent * 100, 1));
	}

	/// <summary>
	/// Cuts digits instead of rounding: 33.3333 with one place gives "33.3", and 50 stays "50".
	/// </summary>
	string TruncatePercent(float f, int numDecimalPlaces) {
		int numDigits = Mathf.FloorToInt(f).ToString().Length;
		string s = f.ToString("0.######");

		int strLen = s.Length;
		int maxLen = numDecimalPlaces + numDigits + (numDecimalPlaces == 0 ? 0 : 1);

		if (strLen > maxLen)
			s = s.Substring(0, maxLen);

		return s;
	}

	float PercentSum() {
		float sum = 0;
		for (int i = 0; i < options.Length; i++) {
			sum += percents[i];
		}

		return sum;
	}
}
