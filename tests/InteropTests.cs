/*
 * Checks that the COM event sink helper passes a key press to its assigned delegate, with the ref
 * argument flowing both in and out.
 */
using System;
using prideNix;
using Xunit;

namespace Tests
{
    public class InteropTests
    {
        [Fact]
        public void ASinkHelperHandsTheControlsEventToItsDelegate()
        {
            // Passing true lets Activator call a non-public parameterless constructor.
            var sink = (IaxIPDEvents_SinkHelper)Activator.CreateInstance(typeof(IaxIPDEvents_SinkHelper), true);
            short pressed = 0;
            // The delegate zeroes the key, and the assertions show that change reaching the
            // caller's variable.
            sink.m_OnKeyPressDelegate = (ref short key) => { pressed = key; key = 0; };
            IaxIPDEvents events = sink;

            short typed = 13;
            events.OnKeyPress(ref typed);
            // No click delegate is set, and the call must return without throwing.
            events.OnClick();

            Assert.Equal(13, pressed);
            Assert.Equal(0, typed);
        }
    }
}
