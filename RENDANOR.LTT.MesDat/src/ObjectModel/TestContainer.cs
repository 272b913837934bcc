/*
 * Groups the DUT containers of one project and test order. The constructor copies the given spec
 * and blanks its DUT name and type, so the container's IDs come from the project and order only.
 * AddDut creates each DutContainer with a reference back to this container and appends it to the
 * list that Duts exposes read-only. MinDate and MaxDate span the dates of all DUTs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    public class TestContainer
    {
        public string ProjectID
        {
            get
            {
                return this.ContainerSpec.ProjectID;
            }
        }

        public string TestOrderID
        {
            get
            {
                return this.ContainerSpec.TestOrderID;
            }
        }

        public string DisplayName
        {
            get
            {
                // Gives "project/order" when a project is set, or the test order alone when the
                // project is empty.
                return this.ContainerSpec.GetPidOid("/");                  
            }
        }

        public DateTime MinDate
        {
            get
            {
                // A DUT whose MinDate is DateTime.MinValue counts as having no date and is
                // skipped. If every DUT is like that, or there are none, MinValue comes back.
                if(Duts.Any(x => x.MinDate != DateTime.MinValue))
                {
                    return Duts.Where(x => x.MinDate != DateTime.MinValue).Min(x => x.MinDate);
                }
                return DateTime.MinValue;
            }
        }

        public DateTime MaxDate
        {
            get
            {
                // Mirrors MinDate, with DateTime.MaxValue as the value that means no date.
                if (Duts.Any(x => x.MaxDate != DateTime.MaxValue))
                {
                    return Duts.Where(x => x.MaxDate != DateTime.MaxValue).Max(x => x.MaxDate);
                }
                return DateTime.MaxValue;
            }
        }

        public IReadOnlyList<DutContainer> Duts { get; private set; }

        public TestContainerSpec ContainerSpec { get; private set; }
        private List<DutContainer> dutList = new List<DutContainer>();
        
        public TestContainer(TestContainerSpec spec)
        {
            this.ContainerSpec = new TestContainerSpec(spec);
            this.ContainerSpec.DutName = string.Empty;
            this.ContainerSpec.DutType = string.Empty;
            // Duts wraps dutList, so DUTs added later through AddDut appear in it.
            this.Duts = dutList.AsReadOnly();
        }

        public DutContainer AddDut(TestContainerSpec spec)
        {
            DutContainer dut = new DutContainer(this, spec);
            dutList.Add(dut);
            return dut;
        }


        public void Clear()
        {
            foreach(DutContainer dutContainer in this.Duts)
            {
                dutContainer.ClearData();
            }
        }
    }
}
