[novaformula]
// shared formula: a quarter of the brightness (shared operator Quarter) plus one
def infos_base
Name:BrightnessStep
ReturnType:UShort
ReturnValueRoute:gamma/Step
end
def params
q:Operator,Quarter
end
def func
RESULT = q + 1
end
