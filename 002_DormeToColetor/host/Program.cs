// Starts the app on the headless phone and runs the text screen on standard input.
using System;
using DormeTo.Coletor.Host;

var screen = Phone.Start();
screen.Run(Console.In, Console.Out);
