/*
 * Keeps a numeric value and its InputField text in step, with optional bounds and steps of 1, or
 * 0.1 when useFloat is set. Every path ends in the private SetResult, which rounds to one decimal,
 * sizes the font and rewrites the field text.
 */
using UnityEngine;
using UnityEngine.UI;

public class mbIntInputField : MonoBehaviour
{

    /// <summary>
    /// A min or max of -1 means that side is unbounded, so -1 itself cannot be used as a real
    /// limit.
    /// </summary>
    public float result;
    public float min = -1;
    public float max = -1;

    public bool useFloat;
    public InputField inputField;

    private void Awake()
    {
        if (useFloat)
        {
            inputField.contentType = InputField.ContentType.DecimalNumber;
        }

        if (result > max && max != -1)
            result = max;
        if (result < min && min != -1)
            result = min;

        SetResult();
    }

    public void Increment()
    {
        if (result < max || max == -1)
        {
            if (useFloat)
            {
                result += 0.1f;
            }
            else
            {
                result += 1;
            }
            SetResult();
        }
    }

    public void Decrement()
    {
        if (result > min || min == -1)
        {
            if (useFloat)
            {
                result -= 0.1f;
            }
            else
            {
                result -= 1;
            }
            SetResult();
        }
    }

    public void UpdateValueChange()
    {
        // float.Parse throws on text it cannot read, so the field must hold a number before this
        // runs.
        float valueInInputField = float.Parse(inputField.text);

        if (valueInInputField > max && max != -1)
        {
            result = max;
        }
        else if (valueInInputField < min && min != -1)
        {
            result = min;
        }
        else
        {
            result = valueInInputField;
        }
        SetResult();
    }

    public void SetResult(float input)
    {
        result = input;
        SetResult();
    }

    void SetResult()
    {
        // Rounds to one decimal, so 2.34 becomes 23.4, rounds to 23 and ends as 2.3. Values of 100
        // or more in either direction then get font size 35 instead of 45.
        result = Mathf.Round(result * 10f) / 10f;
        if (result >= 100 || result <= -100)
        {
            inputField.textComponent.fontSize = 35;
        }
        else
        {
            inputField.textComponent.fontSize = 45;
        }

        if (useFloat)
        {
            inputField.text = result.ToString("F1");
        }
        else
        {
            inputField.text = result.ToString();
        }
    }

}
