/*
 * Checks that the form, host control and first child of a Dashboard match the windows the
 * InfoCenterControl entry points report, and that resize_control changes the control's width.
 */
using System;
using System.Windows.Forms;
using InfoCenter;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public unsafe class EmbedTests
    {
        [Fact]
        public void HostEmbedsTheDashboardAndGetsItsWindows()
        {
            using (var d = new Dashboard())
            {
                // The lookup by form handle must give back the same address as d.W, so == compares
                // the pointers themselves.
                Assert.True(InfoCenterControl.query_control_wrapper(d.Form.Handle) == d.W);
                Assert.Equal(d.Form.Handle, InfoCenterControl.queryParent(d.W));
                Assert.Equal(d.Control.Handle, InfoCenterControl.return_hwnd(d.W));
                Assert.Equal(d.Control.Controls[0].Handle, InfoCenterControl.return_control(d.W));
                InfoCenterControl.resize_control(d.W, 640, 480);
                Assert.Equal(640, d.Control.Width);
                Assert.Equal(0, d.W->nWidthHeightSet);
            }
        }
    }
}
