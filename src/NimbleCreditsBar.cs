/*
 * Renders a stacked credit meter with four segments (daily, monthly, extra, rollover), each sized
 * as a share of the larger of the credit sum and the pool size, plus a hover message and a tooltip
 * for each segment. SetCreditAmounts stores the amounts and calls UpdateCredtistDisplay to resize
 * the bars. The hover text is built when the pointer enters, so it always shows the latest stored
 * amounts.
 */
using ElvoLia.UI;
using UnityEngine;
using UnityEngine.UIElements;

public class NimbleCreditsBar : NimbleVisualElement
{
    /// <summary>
    /// The bar is scaled against this pool size unless the credits add up to more than it.
    /// </summary>
    private int _creditPoolSize;
    private int _dailyCredits;
    private int _monthlyCredits;
    private int _extraCredits;
    private int _rollOverCredits;

    protected override string UXML_FILE_PATH => ModuleStatics.RESOURCE_NIMBLE_CREDITS_UXML_PATH;

    private VisualElement dailyCreditsBar => this.Q<VisualElement>("_dailyCreditsBar");
    private VisualElement monthlyCreditsBar => this.Q<VisualElement>("_monthlyCreditsBar");
    private VisualElement extraCreditsBar => this.Q<VisualElement>("_extraCreditsBar");
    private VisualElement rollOverCreditsBar => this.Q<VisualElement>("_rollOverCreditsBar");
    private VisualElement hoverBackdrop => this.Q<VisualElement>("_hoverBackdrop");
    private Label hoverMessage => this.Q<Label>("_hoverMessage");

    /// <summary>
    /// Starts with the hover backdrop hidden and fixed sample amounts (daily 5, monthly 200, extra
    /// 50, rollover 25, pool 300) until SetCreditAmounts is called again.
    /// </summary>
    public NimbleCreditsBar(ElvoLiaEditor elvoLiaEditor) : base(elvoLiaEditor)
    {
        hoverBackdrop.style.display = DisplayStyle.None;
        BindElementToEvent(dailyCreditsBar, DailyCreditsBarHover);
        BindElementToEvent(monthlyCreditsBar, MonthlyCreditsBarHover);
        BindElementToEvent(extraCreditsBar, ExtraCreditsBarHover);
        BindElementToEvent(rollOverCreditsBar, RollOverCreditsBarHover);
        SetCreditAmounts(5, 200, 50, 25, 300);
    }

    /// <summary>
    /// message is a delegate rather than a string, so each hover reads the current field values.
    /// Leaving any segment clears the text and hides the shared backdrop.
    /// </summary>
    private void BindElementToEvent(VisualElement element, System.Func<string> message)
    {
        element.RegisterCallback<PointerEnterEvent>(args =>
        {
            hoverBackdrop.style.display = DisplayStyle.Flex;
            hoverMessage.text = message();
        });

        element.RegisterCallback<PointerLeaveEvent>(args =>
        {
            hoverMessage.text = "";
            hoverBackdrop.style.display = DisplayStyle.None;
        });
    }


    private string DailyCreditsBarHover()
    {
        return $"Daily Credits: {_dailyCredits}";
    }
    private string MonthlyCreditsBarHover()
    {
        return $"Monthly Credits: {_monthlyCredits}";
    }

    private string ExtraCreditsBarHover()
    {
        return $"Extra Credits: {_extraCredits}";
    }

    private string RollOverCreditsBarHover()
    {
        return $"Rollover Credits: {_rollOverCredits}";
    }

    /// <summary>
    /// The parameter order differs from the field layout: daily, monthly, extra, rollover, then
    /// pool size.
    /// </summary>
    public void SetCreditAmounts(int dailyCredits, int monthlyCredits, int extraCredits, int rollOverMonthlyCredits, int poolSize)
    {
        _creditPoolSize = poolSize;
        _dailyCredits = dailyCredits;
        _monthlyCredits = monthlyCredits;
        _extraCredits = extraCredits;
        _rollOverCredits = rollOverMonthlyCredits;

        UpdateCredtistDisplay();
    }

    public void UpdateCredtistDisplay()
    {
        int total = _rollOverCredits + _monthlyCredits + _dailyCredits + _extraCredits;

        // The divisor is a float, so the int-by-float divisions below keep fractions instead of
        // truncating. With the defaults, the total of 280 is below the pool of 300, so monthly is
        // 200/300 = 66.7%, extra 16.7%, rollover 8.3% and daily 1.7%, leaving 6.7% empty. When the
        // total exceeds the pool, the segments together fill exactly 100%.
        float biggerVaue = total >= _creditPoolSize ? total : _creditPoolSize;

        float monthlyFillAmount = _monthlyCredits / biggerVaue;
        float rolloverFillAmount = _rollOverCredits / biggerVaue;
        float dailyFillAmount = _dailyCredits / biggerVaue;
        float extraFillAmount = _extraCredits / biggerVaue;

        monthlyCreditsBar.style.width = new Length(monthlyFillAmount*100, LengthUnit.Percent);
        rollOverCreditsBar.style.width = new Length(rolloverFillAmount*100, LengthUnit.Percent);
        dailyCreditsBar.style.width = new Length(dailyFillAmount*100, LengthUnit.Percent);
        extraCreditsBar.style.width = new Length(extraFillAmount*100, LengthUnit.Percent);


        // The tooltips repeat the hover text, so the amounts also appear through the standard
        // tooltip.
        dailyCreditsBar.tooltip = $"Daily Credits: {_dailyCredits}";
        monthlyCreditsBar.tooltip = $"Monthly Credits: {_monthlyCredits}";
        extraCreditsBar.tooltip = $"Extra Credits: {_extraCredits}";
        rollOverCreditsBar.tooltip = $"Rollover Credits: {_rollOverCredits}";
    }

}
