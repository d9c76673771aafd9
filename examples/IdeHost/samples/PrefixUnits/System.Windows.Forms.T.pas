unit System.Windows.Forms.T;

interface

type
  TTimer = System.Windows.Forms.Timer;

implementation

end.
