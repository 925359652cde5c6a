/*
 * Tests WXPayInterface purchases against an AndroidJavaObject stub whose next answer is unpaid
 * unless AnswerNextPayAsPaid is called. Each test boots, adds the component and steps a frame so
 * its startup runs. Callbacks are recorded in paid two frames after the request.
 */
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;
using Xunit;

public class PayTests
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so this list starts empty every time.
    /// </summary>
    private readonly List<string> paid = new List<string>();

    private WXPayInterface StartPay()
    {
        Harness.Boot();
        WXPayInterface pay = new GameObject("WXPay").AddComponent<WXPayInterface>();
        Engine.Frame();
        return pay;
    }

    [Fact]
    public void PaidPurchaseRunsTheSuccessCallbackWithTheGoods()
    {
        WXPayInterface pay = StartPay();
        AndroidJavaObject.AnswerNextPayAsPaid();

        // The callback gets the goods id and a success flag, joined here as "goldTrue".
        pay.PayFunction("gold", 6, (id, success) => paid.Add(id + success));
        Engine.Frames(2);

        Assert.Equal(new[] { "goldTrue" }, paid);
    }

    [Fact]
    public void UnpaidAnswerRunsNothingAndAPurchaseWhilePayingIsIgnored()
    {
        WXPayInterface pay = StartPay();

        // An unpaid answer runs no callback at all, not even one with false.
        pay.PayFunction("gold", 6, (id, success) => paid.Add(id));
        Engine.Frames(2);
        Assert.Empty(paid);

        AndroidJavaObject.AnswerNextPayAsPaid();
        pay.PayFunction("diamond", 12, (id, success) => paid.Add(id));
        // Sent while the diamond purchase is still pending, so it is dropped without a callback.
        pay.PayFunction("ignored", 1, (id, success) => paid.Add(id));
        Engine.Frames(2);
        Assert.Equal(new[] { "diamond" }, paid);
    }
}
