using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps through groups of objects with the arrow keys, showing one group and its name at a time.
/// </summary>
public class U10PS_ExampleReview : MonoBehaviour
{
    public Example[] examples;
    public Text exampleName;

    /// <summary>
    /// -1 means nothing is shown yet. Start's first Next shows example 0.
    /// </summary>
    private int currentIndex = -1;

    private void Start()
    {
        Next();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Previous();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Next();
        }
    }

    public void Next()
    {
        // There is no wrap-around: Next does nothing on the last example.
        if (currentIndex + 1 >= this.examples.Length)
        {
            return;
        }

        // The current group is hidden before the next one is shown.
        if (currentIndex != -1)
        {
            for (int i = 0; i < this.examples[currentIndex].objects.Length; ++i)
            {
                this.examples[currentIndex].objects[i].gameObject.SetActive(false);
            }
        }

        currentIndex++;

        for (int i = 0; i < this.examples[currentIndex].objects.Length; ++i)
        {
            this.examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = this.examples[currentIndex].name;
    }

    public void Previous()
    {
        // Previous does nothing on the first example.
        if (currentIndex - 1 < 0)
        {
            return;
        }

        for (int i = 0; i < this.examples[currentIndex].objects.Length; ++i)
        {
            this.examples[currentIndex].objects[i].gameObject.SetActive(false);
        }

        currentIndex--;

        for (int i = 0; i < this.examples[currentIndex].objects.Length; ++i)
        {
            this.examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = this.examples[currentIndex].name;
    }
}

[System.Serializable]
public class Example
{
    public GameObject[] objects;
    public string name;
}
