// Placeholders: the declarations of the types not yet written, so that all of src compiles.
// Each section is the issue that writes its types; each member throws until then.
using SolriLix.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// Issue 3

// Issue 4

// Issue 5

// Issue 6

// Issue 7

// Issue 8
