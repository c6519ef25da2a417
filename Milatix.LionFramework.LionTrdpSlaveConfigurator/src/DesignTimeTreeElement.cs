/*
 * Plain tree node for design-time data: flags that tell dataset, element and array apart, a type
 * string, multiplicity and mapping or error state, with child and array-slot collections that the
 * constructor creates empty.
 */
using Milatix.LionFramework.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class DesignTimeTreeElement : BaseViewModel
    {
        public ObservableCollection<DesignTimeTreeElement> Children { get; set; }
        public ObservableCollection<DesignTimeTreeElement> ArrayElements { get; set; }

        public bool IsDataset { get; set; }
        public bool IsElement { get; set; }
        public bool IsArray { get; set; }
        public int ElementIdx { get; set; }

        public string Type { get; set; }
        public int Multiplicity { get; set; }
        public bool IsMapped { get; set; }

        public bool HasError { get; set; }

        public DesignTimeTreeElement(  )
        {
            Children = new ObservableCollection<DesignTimeTreeElement>();
            ArrayElements = new ObservableCollection<DesignTimeTreeElement>();
        }

        /// <summary>
        /// Builds a non-array copy: IsElement is set to the opposite of IsDataset, IsArray to false
        /// and Multiplicity to 1, while ArrayElements and ElementIdx are not copied; the child
        /// nodes themselves are added, not cloned, so both nodes share them.
        /// </summary>
        public DesignTimeTreeElement GetSub()
        {
            DesignTimeTreeElement sub = new DesignTimeTreeElement();
            sub.IsDataset = IsDataset;
            sub.IsElement = !IsDataset;
            sub.IsArray = false;
            sub.Multiplicity = 1;
            sub.IsMapped = IsMapped;
            sub.Type = Type;
            sub.HasError = HasError;
            this.Children.ToList().ForEach(e=> 
            {
                sub.Children.Add(e);
            });


            return sub;
        }



    }
}
